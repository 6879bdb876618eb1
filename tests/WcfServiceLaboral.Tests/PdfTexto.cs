/*
 * Collects the text of a PDF by finding each stream…endstream block, inflating it as zlib, and
 * taking every literal string drawn with Tj, one per line. Blocks that are not zlib data throw
 * InvalidDataException and are skipped.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace WcfServiceLaboral.Tests
{
    /// <summary>The text shown by a PDF written with WinAnsi fonts: the strings of its content streams.</summary>
    internal static class PdfTexto
    {
        public static string Leer(byte[] pdf)
        {
            var texto = new StringBuilder();
            // Latin1 maps every byte to one char and back, so binary stream data survives the trip
            // through string and regex.
            var contenido = Encoding.Latin1.GetString(pdf);
            foreach (Match stream in Regex.Matches(contenido, "stream\r?\n(.*?)\r?\nendstream", RegexOptions.Singleline))
            {
                try
                {
                    using (var zlib = new ZLibStream(new MemoryStream(Encoding.Latin1.GetBytes(stream.Groups[1].Value)), CompressionMode.Decompress))
                    using (var lector = new StreamReader(zlib, Encoding.Latin1))
                    {
                        // Matches a parenthesised string, allowing backslash-escaped characters
                        // such as \), followed by an optional space and Tj.
                        foreach (Match cadena in Regex.Matches(lector.ReadToEnd(), @"\(((?:\\.|[^\\)])*)\) ?Tj"))
                        {
                            // Drops each escaping backslash and keeps the character after it.
                            texto.AppendLine(Regex.Replace(cadena.Groups[1].Value, @"\\(.)", "$1"));
                        }
                    }
                }
                catch (InvalidDataException)
                {
                }
            }

            return texto.ToString();
        }
    }
}
