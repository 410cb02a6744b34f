namespace Alerts.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   The alerts plugin's texts, from Resources.resx.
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
                    resourceMan = new ResourceManager("Alerts.Properties.Resources", typeof(Resources).Assembly);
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

        public static string AllAalerts { get { return Get("AllAalerts"); } }
        public static string AvailableAlerts { get { return Get("AvailableAlerts"); } }
        public static string CriticalAlertMsg { get { return Get("CriticalAlertMsg"); } }
        public static string FirstPostedLbl { get { return Get("FirstPostedLbl"); } }
        public static string HomePageCaption { get { return Get("HomePageCaption"); } }
        public static string LastUpdatedLbl { get { return Get("LastUpdatedLbl"); } }
        public static string NotificationLevelAll { get { return Get("NotificationLevelAll"); } }
        public static string NotificationLevelCritical { get { return Get("NotificationLevelCritical"); } }
        public static string PluginCaption { get { return Get("PluginCaption"); } }
        public static string SettingsPageCaption { get { return Get("SettingsPageCaption"); } }
        public static string ThereAreUnviewedAlerts { get { return Get("ThereAreUnviewedAlerts"); } }
        public static string YouHaveNewAlerts { get { return Get("YouHaveNewAlerts"); } }
        public static string YouHaveOneNewAlert { get { return Get("YouHaveOneNewAlert"); } }
    }
}
