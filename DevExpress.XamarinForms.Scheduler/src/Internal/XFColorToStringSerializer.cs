/*
 * Converts Xamarin.Forms colors to strings and back. A string is read as hex ARGB after a "#" or
 * "0x" prefix, or else as the name of a public Color field. Colors are written as "#" plus eight
 * uppercase hex digits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    public class XFColorToStringSerializer
    {
        /// <summary>
        /// Keyed by Color's public field names using the default ordinal comparer, so lookups are
        /// case-sensitive: "Red" matches but "red" does not.
        /// </summary>
        static readonly Dictionary<string, Color> KnownColors;

        static XFColorToStringSerializer()
        {
            FieldInfo[] knownColorProperties = typeof(Color).GetFields();
            KnownColors = new Dictionary<string, Color>(knownColorProperties.Length);
            FillKnownValues(knownColorProperties);
        }

        static void FillKnownValues(FieldInfo[] knownColorProperties)
        {
            foreach (FieldInfo property in knownColorProperties)
            {
                // GetValue(null) reads each field as a static member. A repeated name would
                // overwrite the earlier entry instead of throwing.
                var value = (Color)property.GetValue(null);
                KnownColors[property.Name] = value;
            }
        }


        public static Color StringToColor(string colorName)
        {
            if (string.IsNullOrEmpty(colorName))
                return ColorExtensions.FromArgb(0);
            // Exactly eight hex digits are read after the prefix, and any extra characters are
            // ignored. Fewer than eight digits makes Substring throw. "#80FF0000" parses to
            // 0x80FF0000; HexNumber accepts the top bit set and yields a negative int.
            if (colorName.StartsWith("#"))
                return ColorExtensions.FromArgb(
                    int.Parse(colorName.Substring(1, 8), NumberStyles.HexNumber));

            if (colorName.StartsWith("0x"))
                return ColorExtensions.FromArgb(
                    int.Parse(colorName.Substring(2, 8), NumberStyles.HexNumber));

            Color c;
            if (KnownColors.TryGetValue(colorName, out c))
                return c;

            // A name that is not a known Color field returns ColorExtensions.Empty instead of
            // throwing.
            return ColorExtensions.Empty;
        }

        public static string ColorToString(Color color)
        {
            // X8 pads the ARGB int to eight uppercase hex digits, and a negative int prints in its
            // two's-complement form. The result has the same shape that the "#" branch above
            // parses.
            return string.Format("#{0:X8}", ColorExtensions.ToArgb(color));
        }

    }
}
