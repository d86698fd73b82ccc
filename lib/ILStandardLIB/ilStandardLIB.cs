using System;
using System.Globalization;
using System.Resources;

namespace ILStandardLIB
{
    public static class ilStandardLIB
    {
        static ilRsrcMngr m_RsrcMngr;

        /// <summary>
        /// The program's strings (Strings.resx of this library).
        /// </summary>
        public static ilRsrcMngr RsrcMngr
        {
            get
            {
                if (m_RsrcMngr == null) m_RsrcMngr = new ilRsrcMngr();
                return m_RsrcMngr;
            }
        }

        /// <summary>
        /// The enum value named or numbered by the object's text, e.g. "1" or "com".
        /// </summary>
        public static T ObjectToEnum<T>(object value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), Convert.ToString(value, CultureInfo.InvariantCulture), true);
        }
    }

    /// <summary>
    /// Strings by key from the embedded Strings.resx.
    /// </summary>
    public class ilRsrcMngr
    {
        readonly ResourceManager m_Rm = new ResourceManager("renleVio.ILStandardLIB.Strings", typeof(ilRsrcMngr).Assembly);

        /// <summary>
        /// The text of the key; a key without text comes back as itself.
        /// </summary>
        public string GetStrRsrc(string key)
        {
            string s = m_Rm.GetString(key);
            return s ?? key;
        }
    }
}
