using System;
using System.Collections.Generic;

namespace bririzoLib
{
    /// <summary>
    /// Services of the application shared by the drawing modules.
    /// </summary>
    public static class bririzoServices
    {
        public static class BririzoAppServices
        {
            public static AppLibServices Lib { get; } = new AppLibServices();
        }
    }

    /// <summary>
    /// Library settings of the application.
    /// </summary>
    public class AppLibServices
    {
        /// <summary>
        /// Names of length units as drawings give them, and the unit symbol each stands for.
        /// </summary>
        public IDictionary<string, string> UnitAliases { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "millimeter", "mm" }, { "millimeters", "mm" }, { "centimeter", "cm" }, { "centimeters", "cm" },
            { "meter", "m" }, { "meters", "m" }, { "metre", "m" }, { "metres", "m" },
            { "inch", "in" }, { "inches", "in" }, { "foot", "ft" }, { "feet", "ft" }
        };
    }
}
