using System;

namespace Shared.Extension
{
    public static class StringExtension
    {
        /// <summary>
        /// Returns false, not throwing, when source is null, because null &gt;= 0 is false.
        /// </summary>
        public static bool Contains(this String source, String toCheck, System.StringComparison comp)
        {
            return source?.IndexOf(toCheck, comp) >= 0;
        }
    }
}
