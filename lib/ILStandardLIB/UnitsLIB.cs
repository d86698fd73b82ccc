using System;
using System.Collections.Generic;

namespace ILStandardLIB
{
    /// <summary>
    /// Length units and their conversion.
    /// </summary>
    public static class UnitsLIB
    {
        static readonly Dictionary<string, double> m_MetresPerUnit = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            { "mm", 0.001 }, { "cm", 0.01 }, { "dm", 0.1 }, { "m", 1.0 }, { "km", 1000.0 },
            { "in", 0.0254 }, { "ft", 0.3048 }, { "yd", 0.9144 }, { "mi", 1609.344 }
        };

        /// <summary>
        /// The factor that turns a length in fromUnit into toUnit ("m" to "mm" gives 1000). A
        /// unit is a known symbol or an alias (key of unitAliases) of one.
        /// </summary>
        public static double UnitToUnitCoef(IDictionary<string, string> unitAliases, string fromUnit, string toUnit)
        {
            return MetresPerUnit(unitAliases, fromUnit) / MetresPerUnit(unitAliases, toUnit);
        }

        static double MetresPerUnit(IDictionary<string, string> unitAliases, string unit)
        {
            double res;
            string u = (unit ?? "").Trim();
            if (m_MetresPerUnit.TryGetValue(u, out res)) return res;
            if (unitAliases != null)
                foreach (KeyValuePair<string, string> alias in unitAliases)
                    if (string.Equals(alias.Key, u, StringComparison.OrdinalIgnoreCase) && m_MetresPerUnit.TryGetValue(alias.Value, out res))
                        return res;
            throw new ArgumentException(string.Format("Unknown unit '{0}'", unit));
        }
    }
}
