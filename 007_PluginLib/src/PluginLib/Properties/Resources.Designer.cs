namespace PluginLib.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   The error texts of Plugin.ErrorCodeToString, from Resources.resx.
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("PluginLib.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static string Get(string key)
        {
            return ResourceManager.GetString(key, resourceCulture);
        }

        public static string RC_AccessDenied { get { return Get("RC_AccessDenied"); } }
        public static string RC_Failure { get { return Get("RC_Failure"); } }
        public static string RC_InvalidArg { get { return Get("RC_InvalidArg"); } }
        public static string RC_InvalidOp { get { return Get("RC_InvalidOp"); } }
        public static string RC_MachDependError { get { return Get("RC_MachDependError"); } }
        public static string RC_OptionalTargetMissing { get { return Get("RC_OptionalTargetMissing"); } }
        public static string RC_ResourceNotFound { get { return Get("RC_ResourceNotFound"); } }
        public static string RC_Success { get { return Get("RC_Success"); } }
        public static string RC_Unknown { get { return Get("RC_Unknown"); } }
        public static string RC_XmlStructureError { get { return Get("RC_XmlStructureError"); } }
    }
}
