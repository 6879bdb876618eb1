using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralrolio.Core.Infraestructure.Utils
{
    public static class StringExtensions
    {
        /// <summary>The text, or an empty one instead of null.</summary>
        public static string Safe(this string value)
        {
            return value ?? string.Empty;
        }

        /// <summary>Substring that stays inside the text: what lies outside it is left out.</summary>
        public static string SubstringSafe(this string value, int startIndex, int length)
        {
            var text = value.Safe();
            if (startIndex >= text.Length)
            {
                return string.Empty;
            }

            return text.Substring(startIndex, Math.Min(length, text.Length - startIndex));
        }
    }

    public static class DateTimeExtensions
    {
        private static readonly string[] NombresMeses = { "ENERO", "FEBRERO", "MARZO", "ABRIL", "MAYO", "JUNIO", "JULIO", "AGOSTO", "SEPTIEMBRE", "OCTUBRE", "NOVIEMBRE", "DICIEMBRE" };

        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime StartOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime EndOfMonth(this DateTime date)
        {
            return date.StartOfMonth().AddMonths(1).AddTicks(-1);
        }

        /// <summary>Calendar days from one date to the other, both days counted.</summary>
        public static decimal TotalDays(this DateTime desde, DateTime hasta)
        {
            return (decimal)Math.Ceiling((hasta - desde).TotalDays);
        }

        /// <summary>The Spanish name of a month number (1 to 12), in capitals.</summary>
        public static string GetMonthName(this int month)
        {
            return NombresMeses[month - 1];
        }
    }

    public static class DecimalExtensions
    {
        public static decimal Redondear(this decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }
    }

    public static class EnumExtensions
    {
        public static T GetEnumByIntValue<T>(this int value) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        public static int GetIntValue(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>The display text of a value: its Description, or its name without one.</summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>Every value of the enum with its display text, ordered by that text when asked.</summary>
        public static Dictionary<T, string> GetTranslatedValues<T>(bool ordenarPorTexto) where T : struct, Enum
        {
            var valores = Enum.GetValues(typeof(T)).Cast<T>().Select(x => new KeyValuePair<T, string>(x, ((Enum)(object)x).GetDescription()));
            if (ordenarPorTexto)
            {
                valores = valores.OrderBy(x => x.Value);
            }

            return valores.ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
