using System;

namespace SydaRel.Infopoint.Base.Core
{
    public static class LoginIdHelper
    {
        /// <summary>
        /// Ids holding "::" are normalised by collapsing it to ":" and taking the second segment,
        /// trimmed and lower-cased. For example, "Org::User@X" gives "user@x". Other ids are
        /// returned unchanged, without being lower-cased.
        /// </summary>
        public static string GetLoginId(this string loginId)
        {
            if (string.IsNullOrEmpty(loginId))
            {
                return string.Empty;
            }

            if (loginId.Contains("::"))
            {
                return loginId.Replace("::", ":").Split(':')[1]?.Trim().ToLower();
            }

            return loginId;
        }
    }
}
