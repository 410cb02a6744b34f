/*
 * Holds one alert's persisted flags under the alert id given at construction; Deleted, Presented
 * and Viewed are inherited from AlertPersistentMembers.
 */
namespace Alerts
{
    /// <summary>
    /// This class stores alert persist data to be saved in the registry by the
    /// parent plugin class.
    /// </summary>
    public class AlertPersistData : AlertPersistentMembers
    {
        private string m_sDataId = "";
        public string DataId
        {
            get { return m_sDataId; }
        }

        public AlertPersistData(string sAlertId)
        {
            m_sDataId = sAlertId;
        }
    }
}
