/*
 * Prepares text for QuickBooks Online. RemoveSpecialCharacters keeps only the characters allowed
 * for a field kind and cuts the text to that kind's length, ConvertDate_QBFormat rewrites a date
 * as yyyy-MM-dd, and AlphaNumOnly keeps letters, digits and plain spaces. The methods share only
 * the general mark set and can be called in any order, and a null input gives an empty string from
 * each of them.
 */
using System;
using System.Globalization;
using System.Text;

namespace EntityServices.Utilities
{
    public static class StringTools
    {
        /// <summary>
        /// Punctuation kept for memos, customer and vendor names, addresses and any kind not named
        /// in the switch.
        /// </summary>
        private const string GeneralMarks = ".,-_'&/#@()";

        // Strips the characters QuickBooks Online refuses in the given kind of field and
        // cuts the value to QuickBooks' maximum length for that field.
        public static string RemoveSpecialCharacters(string value, string kind)
        {
            if (value == null)
            {
                return string.Empty;
            }

            string marks;
            int maxLength;
            bool letters = true;
            // The kind is matched without regard to case, and a null or unknown kind falls to the
            // default branch of general marks and 100 characters.
            string fieldKind = (kind ?? string.Empty).ToUpperInvariant();
            switch (fieldKind)
            {
                case "REFNUMBER":
                    marks = "-_./#";
                    maxLength = 21;
                    break;
                case "MEMO":
                    marks = GeneralMarks;
                    maxLength = 4000;
                    break;
                case "CUSTOMER":
                case "VENDOR":
                    marks = GeneralMarks;
                    maxLength = 100;
                    break;
                case "FIRSTNAME":
                case "LASTNAME":
                    marks = ".,-'&";
                    maxLength = 25;
                    break;
                case "EMAIL":
                    marks = "@.-_+";
                    maxLength = 100;
                    break;
                case "PHONE":
                    marks = "()-+xX";
                    // Phone keeps digits and these marks only, so any letter other than x or X is
                    // dropped.
                    letters = false;
                    maxLength = 30;
                    break;
                case "ADDRESS":
                    marks = GeneralMarks;
                    maxLength = 500;
                    break;
                case "CITY":
                case "STATE":
                case "COUNTRY":
                    marks = ".,-'&()";
                    maxLength = 255;
                    break;
                case "ZIP":
                    marks = "-";
                    maxLength = 30;
                    break;
                default:
                    marks = GeneralMarks;
                    maxLength = 100;
                    break;
            }

            // Email is the only kind that drops whitespace outright; every other kind turns each
            // whitespace character, a tab or newline included, into one plain space.
            bool spaces = fieldKind != "EMAIL";
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if ((letters && char.IsLetter(c)) || char.IsDigit(c) || marks.IndexOf(c) >= 0)
                {
                    sb.Append(c);
                }
                else if (spaces && char.IsWhiteSpace(c))
                {
                    sb.Append(' ');
                }
            }

            // Trimming comes before the cut, so leading spaces do not use up the limit. For
            // example, a 23-character ref number keeps its first 21 characters, minus any spaces
            // those 21 end on.
            var result = sb.ToString().Trim();
            if (result.Length > maxLength)
            {
                result = result.Substring(0, maxLength).TrimEnd();
            }

            return result;
        }

        public static string ConvertDate_QBFormat(string value)
        {
            // Parsing follows the current culture, so the same text can mean different days under
            // different regional settings; text that does not parse gives an empty string.
            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var date))
            {
                return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }

            return string.Empty;
        }

        public static string AlphaNumOnly(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // The plain space is the only whitespace kept; tabs, newlines and punctuation are
                // dropped.
                if (char.IsLetterOrDigit(c) || c == ' ')
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
    }
}
