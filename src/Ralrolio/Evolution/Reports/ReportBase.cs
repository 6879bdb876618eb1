/*
 * Holds a report as a list of pages, each a title and up to 48 text lines, and draws it with
 * PdfSharpCore. AddLines cuts a sequence of lines into pages that repeat the title. ExportPDF
 * draws each page on its own PDF page, with the title in bold above the lines, then saves the
 * document to the path.
 */
using System.Collections.Generic;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Ralrolio.Evolution.Reports
{
    /// <summary>A page of a report: lines of text under a title.</summary>
    public class ReportPage
    {
        public string Titulo { get; set; }
        public List<string> Lineas { get; set; } = new List<string>();
    }

    /// <summary>A report of pages of text lines, exported to PDF.</summary>
    public class ReportBase
    {
        private const int LineasPorPagina = 48;

        public List<ReportPage> Pages { get; private set; } = new List<ReportPage>();

        public void CreateDocument()
        {
            this.Pages = new List<ReportPage>();
        }

        /// <summary>Adds the lines under the title, on as many pages as they take.</summary>
        public void AddLines(string titulo, IEnumerable<string> lineas)
        {
            // ToList reads the incoming sequence once, so a lazy iterator is not re-run by each
            // Skip and Take.
            var lista = lineas.ToList();
            // The i == 0 test makes an empty list still yield one title-only page. 48 lines make
            // one page, and 49 make two (48 lines and 1).
            for (int i = 0; i == 0 || i < lista.Count; i += LineasPorPagina)
            {
                this.Pages.Add(new ReportPage { Titulo = titulo, Lineas = lista.Skip(i).Take(LineasPorPagina).ToList() });
            }
        }

        public void ExportPDF(string path)
        {
            using (var document = new PdfDocument())
            {
                var opciones = new XPdfFontOptions(PdfFontEncoding.WinAnsi);
                var fuenteTitulo = new XFont("DejaVu Sans", 13, XFontStyle.Bold, opciones);
                var fuente = new XFont("DejaVu Sans", 9, XFontStyle.Regular, opciones);
                foreach (var page in this.Pages)
                {
                    var pdfPage = document.AddPage();
                    using (var gfx = XGraphics.FromPdfPage(pdfPage))
                    {
                        // y is measured in points from the top. The title sits at 50 and the lines
                        // start at 76, 15 apart, so the 48th line falls at 781.
                        double y = 50;
                        gfx.DrawString(page.Titulo ?? string.Empty, fuenteTitulo, XBrushes.Black, new XPoint(40, y));
                        y += 26;
                        foreach (var linea in page.Lineas)
                        {
                            gfx.DrawString(linea ?? string.Empty, fuente, XBrushes.Black, new XPoint(40, y));
                            y += 15;
                        }
                    }
                }

                document.Save(path);
            }
        }
    }
}
