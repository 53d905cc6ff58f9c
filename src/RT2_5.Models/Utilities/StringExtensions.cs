using System;

namespace RT2_5.Models.Utilities
{
    public static class StringExtensions
    {
        // Name matching: equal when the trimmed texts match ignoring case; null counts as empty.
        public static bool IsEqual(this string value, string other)
        {
            return string.Equals((value ?? string.Empty).Trim(), (other ?? string.Empty).Trim(),
                StringComparison.OrdinalIgnoreCase);
        }
    }
}
