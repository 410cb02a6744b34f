/*
 * Holds one software update's persisted flags under the update id given at construction;
 * Downloaded, Ignore, Installed, Presented and Viewed are inherited from SwUpdatePersistentMembers.
 */
namespace SwUpdates
{
    /// <summary>
    /// This class stores software update persist data to be saved in the registry by the
    /// parent plugin class.
    /// </summary>
    public class SwUpdatePersistData : SwUpdatePersistentMembers
    {
        private string m_sDataId = "";
        public string DataId
        {
            get { return m_sDataId; }
        }

        public SwUpdatePersistData(string sSwUpdateId)
        {
            m_sDataId = sSwUpdateId;
        }
    }
}
