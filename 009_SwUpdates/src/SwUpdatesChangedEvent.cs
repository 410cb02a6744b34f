/*
 * Payload of the software-updates plugin's change event: a ChangeType and, for an ignored or
 * reactivated update, that update. The plugin passes a null update for server refreshes and for
 * changes in filter results.
 */
using System;
using QuataTec;

namespace SwUpdates
{
    public class SwUpdatesChangedEventArgs : EventArgs
    {
        public enum ChangeType
        {
            /// <summary>
            /// New server data received, and refresh of software updates is required.
            /// </summary>
            N_SERVER_REFRESH,

            /// <summary>
            /// Filter results of the software updates have changed.
            /// </summary>
            N_UPDATES_MODIFIED,

            /// <summary>
            /// Included software update has been ignored.
            /// </summary>
            N_UPDATE_IGNORED,

            /// <summary>
            /// Included software update has been made available again.
            /// </summary>
            N_UPDATE_ACTIVATED,
        };

        private SwUpdate m_swu;
        private ChangeType m_nChangeType;

        public SwUpdate SwUpdate
        {
            get { return m_swu; }
        }

        public ChangeType Change
        {
            get { return m_nChangeType; }
        }

        public SwUpdatesChangedEventArgs(SwUpdate swu, ChangeType nChange)
        {
            m_swu = swu;
            m_nChangeType = nChange;
        }
    }
}
