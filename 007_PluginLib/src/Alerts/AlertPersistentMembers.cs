/*
 * Holds three per-alert flags (deleted, presented and viewed) as plain bool fields on a ModelBase
 * subclass.
 */
namespace Alerts
{
    public class AlertPersistentMembers:ModelBase
    {
        #region Properties

        #region Deleted

        /// <summary>
        /// These setters write the fields directly, so unlike values stored through ModelBase.SET
        /// they raise no PropertyChanged event.
        /// </summary>
        public bool Deleted
        {
            get { return m_bDeleted; }
            set { m_bDeleted = value; }
        }

        #endregion

        #region Presented

        public bool Presented
        {
            get { return m_bPresented; }
            set { m_bPresented = value; }
        }

        #endregion

        #region Viewed

        public bool Viewed
        {
            get { return m_bViewed; }
            set { m_bViewed = value; }
        }

        #endregion

        #endregion

        #region Data

        private bool m_bDeleted;
        private bool m_bPresented;
        private bool m_bViewed;

        #endregion
    } // AlertPersistentMembers
}
