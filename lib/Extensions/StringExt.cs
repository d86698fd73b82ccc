using System;

namespace Extensions
{
    public static class StringExt
    {
        /// <summary>
        /// The string as an integer. A string that is not a number gives 0, or throws when
        /// throwOnError is set.
        /// </summary>
        public static int toInt(this string s, bool throwOnError)
        {
            int res;
            if (int.TryParse(s, out res)) return res;
            if (throwOnError) throw new FormatException(string.Format("'{0}' is not an integer", s));
            return 0;
        }
    }
}
