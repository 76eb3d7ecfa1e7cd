/*
 * Allow-list of signing-certificate thumbprints. IsAuthorized matches one case-insensitively, so a
 * lowercase hex thumbprint passes the same as uppercase.
 */
using System;

namespace DisplayWidgetCenter.Security
{
    internal static class AuthorizedBriveriaThumbprints
    {
        // Thumbprint format: hex without separators, uppercase
        private static readonly string[] Authorized = new[]
        {
            "D58C2A5B10A6EDFD27132D685AC7EB1BA0D14182",
            "F1E3F40F1064FAAE5341837BF9C16A165C736EA1"
        };

        public static bool IsAuthorized(string thumbprint)
        {
            // Null or empty input is never authorized.
            if (string.IsNullOrEmpty(thumbprint))
                return false;

            // A linear scan over the list. The first match returns true.
            foreach (var authorized in Authorized)
            {
                if (string.Equals(authorized, thumbprint, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }
    }
}
