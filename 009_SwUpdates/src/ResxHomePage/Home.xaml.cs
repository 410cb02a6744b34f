/*
 * Gives typed access to the home page's localized control texts. Each static property reads one
 * string by key from a single ResourceManager, which is created on first use for the
 * SwUpdates.ResxHomePage.HomePage resources in this assembly. Every lookup passes the shared
 * Culture value. Setting Culture once therefore changes all later reads, and leaving it null uses
 * the thread's current UI culture. Keys follow a control_property pattern such as
 * m_btnCancel_ToolTip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Resources;

using QuataTec;
using PluginLib;
using FilterLib;
using GalbeNexInfo;
using System.Windows.Threading;
using System.Text;

namespace SwUpdates.ResxHomePage {
    /// <summary>
    /// The class is used only through its static members, and the internal constructor stops code
    /// in other assemblies from creating instances.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class HomePage {

        /// <summary>
        /// This starts null and is filled on the first read of ResourceManager, then reused for
        /// every lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// This stays null unless Culture is set, and GetString then falls back to the calling
        /// thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal HomePage() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is built only once, and every property below goes through this
                // getter, so the first text read pays the creation cost.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the embedded resource name, which is the namespace
                    // plus the file name, or lookups cannot find any resources.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SwUpdates.ResxHomePage.HomePage", typeof(HomePage).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // The field is static, so this one assignment changes the culture for every
                // property of this class, and assigning null restores the thread culture.
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string m_btnCancel_Text {
            get {
                // The key must match the .resx entry exactly, and GetString returns null for a key
                // that is absent from the chosen culture and its fallbacks.
                return ResourceManager.GetString("m_btnCancel_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel the selected download..
        /// </summary>
        public static string m_btnCancel_ToolTip {
            get {
                return ResourceManager.GetString("m_btnCancel_ToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ignore.
        /// </summary>
        public static string m_btnIgnore_Text {
            get {
                // This follows the same lookup pattern as the cancel texts: with Culture set to a
                // French culture, the French entry is read if it is present, otherwise the neutral
                // one.
                return ResourceManager.GetString("m_btnIgnore_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ignore the selected updates so that they will not be downloaded or installed in the future..
        /// </summary>
        public static string m_btnIgnore_ToolTip {
            get {
                return ResourceManager.GetString("m_btnIgnore_ToolTip", resourceCulture);
            }
        }
        public static string m_btnInstall_Text {
            get {
                // Renaming this property does not rename the key, because the string literal is
                // what gets looked up.
                return ResourceManager.GetString("m_btnInstall_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Install the selected updates..
        /// </summary>
        public static string m_btnInstall_ToolTip {
            get {
                return ResourceManager.GetString("m_btnInstall_ToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Install &amp; Download Selected.
        /// </summary>
        public static string m_btnInstallAll_Text {
            get {
                return ResourceManager.GetString("m_btnInstallAll_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download and Install the updates in the background..
        /// </summary>
        public static string m_btnInstallAll_ToolTip {
            get {
                return ResourceManager.GetString("m_btnInstallAll_ToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Install all the updates in the background.  The downloads will be unattended..
        /// </summary>
        public static string m_cbInstallAll_ToolTip {
            get {
                // This is the tooltip for the m_cbInstallAll control, read with the same shared
                // manager and culture as the button texts.
                return ResourceManager.GetString("m_cbInstallAll_ToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download Progress.
        /// </summary>
        public static string m_lblDownloadProgress_Text {
            get {
                return ResourceManager.GetString("m_lblDownloadProgress_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        public static string m_lblSettings_Text {
            get {
                return ResourceManager.GetString("m_lblSettings_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update List.
        /// </summary>
        public static string m_lblUpdateList_Text {
            get {
                // Each call performs a fresh lookup, so a change to Culture takes effect on the
                // next read.
                return ResourceManager.GetString("m_lblUpdateList_Text", resourceCulture);
            }
        }
    }
}
