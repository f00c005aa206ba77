using System.Linq;

namespace SydaRel.Infopoint.Base.Core
{
    public static class MaskHelper
    {
        /// <summary>
        /// Keeps only the last two characters. For example, "9876543210" gives "********10". An
        /// input one character long throws.
        /// </summary>
        public static string MaskMobileNumber(this string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                return string.Empty;
            }

            return new string('*', number.Length - 2) + number.Substring(number.Length - 2, 2);
        }

        public static string MaskEmailId(this string emailId)
        {
            if (string.IsNullOrWhiteSpace(emailId))
            {
                return string.Empty;
            }

            if (!emailId.Contains("@"))
            {
                return emailId;
            }

            var emailSplit = emailId.Split('@');
            var masked = string.Empty;
            // A local part of one character is shown twice, so "a@x" becomes "aa@x". An empty
            // local part, as in "@x", throws.
            var firstAlphabet = emailSplit[0].First().ToString();
            var lastAlphabet = emailSplit[0].Last().ToString();
            for (var i = 0; i < emailSplit[0].Length - 2; i++)
            {
                masked += "*";
            }

            // Only the text between the first and second "@" is kept as the domain.
            return $"{firstAlphabet}{masked}{lastAlphabet}@{emailSplit[1]}";
        }
    }
}
