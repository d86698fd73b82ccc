// Stand-in for the licence service (not the maker's code): it knows the feature names the
// program asks about and supports none of them. There is no key, setting or switch that changes
// the answer.
namespace Licensing
{
    public static class LicenseController
    {
        public const string DrgnTools = "DrgnTools";
        public const string ExportDrgn = "ExportDrgn";
        public const string CustomMeasurements = "CustomMeasurements";
        public const string ZoomAndPan = "ZoomAndPan";
        public const string View3d = "View3d";
        public const string AuxiliaryDrawings = "AuxiliaryDrawings";

        /// <summary>
        /// Always false: no feature is licensed here.
        /// </summary>
        public static bool FeatureSupported(string feature)
        {
            return false;
        }
    }
}
