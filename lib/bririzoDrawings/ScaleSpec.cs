using System;
using System.Globalization;

namespace bririzoDrawings
{
    /// <summary>
    /// A drawing's scale: the factors that turn drawing lengths into real ones along x and y.
    /// Name is the named scale it comes from ("1:100"), "" for a scale set on the drawing.
    /// </summary>
    public class ScaleSpec
    {
        public ScaleSpec() { Name = ""; X = 1; Y = 1; }

        public ScaleSpec(string name, double x, double y) { Name = name ?? ""; X = x; Y = y; }

        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        /// <summary>
        /// The factor of a named scale "a:b" (b/a, so "1:100" is 100 and "2:1" is 0.5); NaN when
        /// the name is not such a scale.
        /// </summary>
        public static double NamedScaleFactor(string scaleName)
        {
            string[] parts = (scaleName ?? "").Split(':');
            double a, b;
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out b)
                || a <= 0 || b <= 0)
                return double.NaN;
            return b / a;
        }

        /// <summary>
        /// "Name;X;Y" (invariant culture), the stored form.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1:R};{2:R}", Name, X, Y);
        }

        /// <summary>
        /// Reads the stored form; null when the text is not one.
        /// </summary>
        public static ScaleSpec Parse(string s)
        {
            string[] parts = (s ?? "").Split(';');
            double x, y;
            if (parts.Length != 3
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                || !double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return null;
            return new ScaleSpec(parts[0], x, y);
        }
    }
}
