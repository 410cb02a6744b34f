/*
 * Holds five persisted state flags for a software update, each starting false. They are plain
 * fields rather than entries in the base class's property cache. Setting them raises no
 * PropertyChanged event, so a bound view does not see changes made through these setters.
 */
using System;

namespace SwUpdates {
    [Serializable()]
    public class SwUpdatePersistentMembers : ModelBase{
        private bool m_bDownloaded = false;

        private bool m_bIgnore = false;

        private bool m_bInstalled = false;

        private bool m_bPresented = false;

        private bool m_bViewed = false;

        public bool Downloaded {
            get {
                return m_bDownloaded;
            }
            set {
                m_bDownloaded = value;
            }
        }

        public bool Ignore {
            get {
                return m_bIgnore;
            }
            set {
                m_bIgnore = value;
            }
        }

        public bool Installed {
            get {
                return m_bInstalled;
            }
            set {
                m_bInstalled = value;
            }
        }

        public bool Presented {
            get {
                return m_bPresented;
            }
            set {
                m_bPresented = value;
            }
        }

        public bool Viewed {
            get {
                return m_bViewed;
            }
            set {
                m_bViewed = value;
            }
        }
    }
}
