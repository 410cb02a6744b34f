/*
 * Defines the payloads of the alerts plugin's two events. A notification level change passes only
 * its sender. A change to the alert list carries a ChangeType and, for deletions and undeletions,
 * the affected alert. AlertsPlugin passes a null alert for server refreshes and for changes in
 * filter results.
 */
using System;

namespace Alerts
{
    /// <summary>
    /// Define parameters and delegate for the NotificationLevelChanged event.
    /// </summary>
    public delegate void NotificationLevelChangedEventHandler(object oSender);


    public class AlertsChangedEventArgs : EventArgs
    {
        public enum ChangeType
        {
            /// <summary>
            /// New server data received, and refresh of alerts is required.
            /// </summary>
            N_SERVER_REFRESH,

            /// <summary>
            /// Included alert object has been modified due to change in notification level.
            /// </summary>
            N_ALERTS_MODIFIED,

            /// <summary>
            /// Included alert object has been deleted.
            /// </summary>
            N_ALERT_DELETED,

            /// <summary>
            /// Included alert object has been undeleted.
            /// </summary>
            N_ALERT_UNDELETED,
        };

        private QuataTec.Alert m_alt;
        private ChangeType m_nChangeType;

        /// <summary>
        /// Alert object. Always populated for N_ALERT_DELETED and N_ALERT_UNDELETED.
        /// Always null for N_SERVER_REFRESH.
        /// Null for N_ALERTS_MODIFIED.
        /// </summary>
        public QuataTec.Alert Alert
        {
            get { return m_alt; }
        }

        /// <summary>
        /// Type of change that has occurred.
        /// </summary>
        public ChangeType Change
        {
            get { return m_nChangeType; }
        }

        /// <summary>
        /// Both values are stored as given, and nothing checks that the alert matches the change
        /// type, so a null alert with N_ALERT_DELETED is accepted.
        /// </summary>
        public AlertsChangedEventArgs(QuataTec.Alert alt, ChangeType nChange)
        {
            m_alt = alt;
            m_nChangeType = nChange;
        }
    }
}
