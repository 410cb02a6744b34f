/*
 * Holds one alert's data as parsed from text values and checks whether the alert is complete
 * enough to use. SetPosted, SetUpdated, SetPriority and SetDependsShow turn raw strings into typed
 * fields. The three single-value setters reset the field first and append a message to ErrorList
 * when parsing fails. Validate, reached through Valid, checks that each required field is set and
 * also appends to ErrorList when a check fails. Priority drives the Critical and Marketing flags,
 * and UnviewedCritical combines Critical with the dependency, deleted and viewed state. CompareTo
 * orders alerts by Updated time, newest first, and the label and visibility properties raise
 * change notifications for a bound view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Alerts;
using System.Windows;
using System.Windows.Controls;

namespace QuataTec {
    /// <summary>
    /// Alert class
    /// </summary>
    public class Alert : AlertPersistentMembers, System.IComparable {
        /// <summary>
        /// Constants
        /// </summary>
        private const int N_MAX_DEPENDS = 10;
        private const ushort N_MAX_PRIORITY = 10;

        /// <summary>
        /// Attributes and members
        /// </summary>
        private static TraceSource tsTracer = new TraceSource("QuataTec.Alert");

        /// <summary>
        /// Members
        /// </summary>
        System.Collections.Generic.LinkedList<string> m_listDependsShow =
            new System.Collections.Generic.LinkedList<string>();

        /// <summary>
        /// Collects one message per failed parse or failed validation; entries are only ever
        /// appended and never cleared, so the same failure can appear more than once.
        /// </summary>
        System.Collections.Generic.LinkedList<string> m_listErrors =
            new System.Collections.Generic.LinkedList<string>();

        private string m_sDataId;
        private bool m_bDependenciesMet;

        /// <summary>
        /// Null until SetPriority succeeds, and set back to null by any later failed SetPriority
        /// call.
        /// </summary>
        private Nullable<ushort> m_nPriority;

        private Nullable<System.DateTime> m_dtPosted;

        private Nullable<System.DateTime> m_dtUpdated;
        private string m_sName;
        private string m_sHtmlDesc;
        //support for the expander control
        private bool m_sIsDetailVisible;
        /// <summary>
        /// Starts true, as does m_sIsShowRejected, so the reject icon and rejected alerts are shown
        /// until a view turns them off.
        /// </summary>
        private bool m_sIsRejectIconVisible = true;
        private bool m_sIsPlusIconVisible;
        private bool m_sIsShowRejected = true;
        /// <summary>
        /// Backing text for the label properties below; each starts as an empty string rather than
        /// null.
        /// </summary>
        public string m_slblCriticalAlertMsg = "";
        public string m_slblFirstPostedLbl = "";
        public string m_slblHtmlDesc = "";
        public string m_slblLastUpdatedLbl = "";

        public bool Critical {
            // Lifted comparison: a null priority gives false, and since SetPriority accepts at
            // most 10, only priorities 8, 9 and 10 count as critical.
            get { return m_nPriority >= 8; }
        }

        public string DataId {
            get { return (m_sDataId); }
            set { m_sDataId = value; }
        }

        /// <summary>
        /// Determine if alert satisfies its dependencies.
        /// </summary>
        public bool DependenciesMet {
            get { return m_bDependenciesMet; }
            set { m_bDependenciesMet = value; }
        }

        /// <summary>
        /// DependsShow
        /// </summary>
        public LinkedList<string> DependsShow {
            get { return m_listDependsShow; }
        }

        /// <summary>
        /// ErrorList
        /// </summary>
        public LinkedList<string> ErrorList {
            get { return m_listErrors; }
        }

        /// <summary>
        /// Get or set HTML description
        /// </summary>
        public string HtmlDesc {
            get { return (m_sHtmlDesc); }
            set { m_sHtmlDesc = value; }
        }

        public bool Marketing {
            // Only a priority of exactly 1 matches; a null priority gives false.
            get { return m_nPriority == 1; }
        }

        /// <summary>
        /// Get or set name
        /// </summary>
        public string Name {
            get { return (m_sName); }
            set { m_sName = value; }
        }

        public Nullable<DateTime> Posted {
            get { return (m_dtPosted); }
        }

        public Nullable<ushort> Priority {
            get { return (m_nPriority); }
        }

        /// <summary>
        /// UnviewedCritical
        /// </summary>
        public bool UnviewedCritical {
            // True only when all four conditions hold, so an alert with unmet dependencies or a
            // null priority is never counted; Deleted and Viewed are inherited members.
            get { return (DependenciesMet && !Deleted && Critical && !Viewed); }
        }

        /// <summary>
        /// Get update time 
        /// </summary>
        public Nullable<DateTime> Updated {
            get { return (m_dtUpdated); }
        }

        public string lblCriticalAlertMsg {
            get { return (m_slblCriticalAlertMsg); }
            set {
                m_slblCriticalAlertMsg = value;
                Notify("lblCriticalAlertMsg");
            }
        }

        public string lblLastUpdatedLbl {
            get { return (m_slblLastUpdatedLbl); }
            set {
                m_slblLastUpdatedLbl = value;
                Notify("lblLastUpdatedLbl");
            }
        }

        public string lblFirstPostedLbl {
            get { return (m_slblFirstPostedLbl); }
            set {
                m_slblFirstPostedLbl = value;
                Notify("lblFirstPostedLbl");
            }
        }

        public string lblHtmlDesc {
            get { return (m_slblHtmlDesc); }
            set { m_slblHtmlDesc = value; }
        }

        /// <summary>
        /// Determine if alert is valid
        /// </summary>
        public bool Valid {
            // Runs Validate on every read, so each read of an invalid alert appends another
            // message to ErrorList.
            get { return Validate(); }
        }

        public bool IsDetailVisible {
            get { return m_sIsDetailVisible; }
            set {
                m_sIsDetailVisible = value;
                Notify("IsDetailVisible");
            }
        }

        public bool IsRejectIconVisible {
            get { return m_sIsRejectIconVisible; }
            set {
                m_sIsRejectIconVisible = value;
                Notify("IsRejectIconVisible");
            }
        }

        public bool IsPlusIconVisible {
            get { return m_sIsPlusIconVisible; }
            set {
                m_sIsPlusIconVisible = value;
                Notify("IsPlusIconVisible");
            }
        }

        public bool IsShowRejected {
            get { return m_sIsShowRejected; }
            set {
                m_sIsShowRejected = value;
                Notify("IsShowRejected");
            }
        }

        /// <summary>
        /// Alert constructor
        /// </summary>
        public Alert() {
            tsTracer.TraceInformation("[Alert] ==>");

            tsTracer.TraceInformation("[Alert] <==");
        }

        /// <summary>
        /// IComparable interface method.  Use to sort alert
        /// </summary>
        /// <param name="oAlert">object</param>
        /// <returns>int</returns>
        public int CompareTo(object oAlert) {
            // Orders by Updated time, newest first. Returning -1 when this alert's time is later
            // puts it earlier. If this alert's time is later, neither of the first two tests holds
            // and this has a value, so -1 stays. An earlier time gives 1. Equal times, or both
            // null, give 0. This null and the other set gives 1, so missing times sink to the end.
            // This set and the other null gives -1.
            tsTracer.TraceEvent(TraceEventType.Verbose, 0,
                "[CompareTo] ==> oAlert [{0}] ", oAlert);

            int nResult = -1; //oAlert invalid.  Force oAlert to bottom

            if (oAlert != null) {
                // Any argument that is not an Alert makes this cast throw InvalidCastException.
                Alert altAlert = (Alert) oAlert;

                tsTracer.TraceEvent(TraceEventType.Verbose, 0,
                    "[CompareTo] ==> m_dtUpdated [{0}] alt.m_dtUpdated", m_dtUpdated,
                    altAlert.m_dtUpdated);

                // Nullable comparisons are lifted: < is false when either side is null, while ==
                // is true when both are null, which is why the null cases fall through to the
                // later tests.
                if (m_dtUpdated < altAlert.m_dtUpdated) {
                    nResult = 1;
                } else if (m_dtUpdated == altAlert.m_dtUpdated) {
                    nResult = 0;
                } else if (!m_dtUpdated.HasValue) {
                    // A null Updated value sorts after any valid time.
                    nResult = 1;
                }
            }

            tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[CompareTo] <== nResult [{0}]",
                nResult);

            return (nResult);
        }

        /// <summary>
        /// Dump alert
        /// </summary>
        public void Dump() {
            tsTracer.TraceInformation("*** Begin Dump Alert ***");

            tsTracer.TraceInformation("DataId [{0}]", DataId);
            tsTracer.TraceInformation("Deleted [{0}]", Deleted);

            foreach (string sDependsShow in DependsShow) {
                tsTracer.TraceInformation("DependsShow [{0}]", sDependsShow);
            }

            tsTracer.TraceInformation("HtmlDesc [{0}]", HtmlDesc);
            tsTracer.TraceInformation("Name [{0}]", Name);
            tsTracer.TraceInformation("Posted [{0}]", Posted);
            tsTracer.TraceInformation("Priority [{0}]", Priority);
            tsTracer.TraceInformation("Update [{0}]", Updated);
            // Reading Valid here runs Validate, so dumping an invalid alert also adds an ErrorList
            // entry.
            tsTracer.TraceInformation("Valid [{0}]", Valid);

            tsTracer.TraceInformation("*** End Dump Alert ***");

            return;
        }

        /// <summary>
        /// Set list of depends show
        /// </summary>
        /// <param name="sValue">string</param>
        public ushort SetDependsShow(string sValue) {
            tsTracer.TraceInformation("[SetDependsShow] ==> sValue [{0}]", sValue);

            // A null separator array splits on whitespace, and empty pieces are dropped. The count
            // caps the result at 10 pieces, with the last piece keeping the rest of the string
            // unsplit. Example: "a  b c" gives [a, b, c] and returns 3. A null sValue throws
            // NullReferenceException before anything is stored.
            string[] arrDependsShow = sValue.Split((char[]) null, N_MAX_DEPENDS,
                StringSplitOptions.RemoveEmptyEntries);

            // Blank or whitespace-only input leaves the existing list untouched rather than
            // clearing it, and 0 is returned.
            if (arrDependsShow.Length != 0) {
                m_listDependsShow = new LinkedList<string>(arrDependsShow);
            }

            // The count always fits in ushort because Split never returns more than 10 pieces
            // here.
            ushort nDependencies = (ushort) arrDependsShow.Length;

            tsTracer.TraceInformation("[SetDependsShow] <== nDependencies [{0}]",
                nDependencies);

            return (nDependencies);
        }

        /// <summary>
        /// Set posted time
        /// </summary>
        /// <param name="sValue">string</param>
        public Nullable<DateTime> SetPosted(string sValue) {
            tsTracer.TraceInformation("[SetPosted] ==> sValue [{0}]", sValue);

            // Cleared first, so a failed parse leaves null instead of the previous time, and
            // Validate then fails.
            m_dtPosted = null;

            try {
                // Any exception from the conversion is caught below: its message becomes an
                // ErrorList entry and the method returns null.
                m_dtPosted = Util.StringToDate(sValue);
            }
            catch (Exception exc) {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[SetPosted] {0}", exc);

                string sError = String.Format("Bad Posted value [{0}], error [{1}]", sValue,
                    exc.Message);

                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetPosted] <== m_dtPosted [{0}]", m_dtPosted);

            return (m_dtPosted);
        }

        /// <summary>
        /// Set priority
        /// </summary>
        /// <param name="sValue">string</param>
        public Nullable<ushort> SetPriority(string sValue) {
            tsTracer.TraceInformation("[SetPriority] ==> sValue [{0}]", sValue);

            // Reset first, so any failure below leaves the priority null.
            m_nPriority = null;

            try {
                // ushort.Parse throws for null, for non-numeric text and for values outside 0 to
                // 65535, so negatives fail too; all of these are caught below.
                ushort nPriority = ushort.Parse(sValue);

                // Values above 10 are then refused as well. Example: "7" stores and returns 7,
                // while "12" leaves null and appends "Bad Priority value [12], error [Invalid
                // priority: 12]".
                if (nPriority > N_MAX_DEPENDS) {
                    throw (new ArgumentException("Invalid priority: " + sValue));
                }

                m_nPriority = nPriority;
            }
            catch (Exception exc) {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[SetPriority] {0}", exc);

                string sError = String.Format("Bad Priority value [{0}], error [{1}]", sValue,
                    exc.Message);

                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetPriority] <== m_nPriority [{0}]", m_nPriority);

            return (m_nPriority);
        }

        /// <summary>
        /// Set update time
        /// </summary>
        /// <param name="sValue">string</param>
        public Nullable<DateTime> SetUpdated(string sValue) {
            tsTracer.TraceInformation("[SetUpdated] ==> sValue [{0}]", sValue);

            // Same reset-then-parse pattern as SetPosted; a null result here also makes CompareTo
            // sort the alert after alerts that have an Updated time.
            m_dtUpdated = null;

            try {
                m_dtUpdated = Util.StringToDate(sValue);
            }
            catch (Exception exc) {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[SetUpdated] {0}", exc);

                string sError = String.Format("Bad Updated value [{0}], error [{1}]", sValue,
                    exc.Message);

                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetUpdated] <== m_dtPosted [{0}]", m_dtUpdated);

            return (m_dtUpdated);
        }

        public override string ToString() {
            tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[ToString] ==>");

            // Never returns null, so a missing name comes out as an empty string.
            string sResult = (m_sName == null ? "" : m_sName);

            tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[ToString] <== sResult [{0}]",
                sResult);

            return (sResult);
        }

        /// <summary>
        /// Validate alert
        /// </summary>
        /// <returns>bool</returns>
        private bool Validate() {
            tsTracer.TraceInformation("[Validate] ==>");

            // Checks run in order, and the first missing field throws. One call therefore records
            // at most one ErrorList message, naming only that field; later gaps show up only after
            // it is filled.
            bool bRC = false;

            try {
                if (m_listDependsShow == null) {
                    throw (new Exception("m_listDependsShow undefined!"));
                }

                if (m_dtPosted == null) {
                    throw (new Exception("m_dtPosted undefined!"));
                }

                if (m_dtUpdated == null) {
                    throw (new Exception("m_dtUpdated undefined!"));
                }

                if (m_nPriority == null) {
                    throw (new Exception("m_nPriority undefined!"));
                }

                // Strings must be non-empty as well as non-null, so an empty DataId, HtmlDesc or
                // Name fails just like a missing one.
                if (String.IsNullOrEmpty(m_sDataId)) {
                    throw (new Exception("m_sDataId undefined or empty!"));
                }

                if (String.IsNullOrEmpty(m_sHtmlDesc)) {
                    throw (new Exception("m_sHtmlDesc undefined or empty!"));
                }

                if (String.IsNullOrEmpty(m_sName)) {
                    throw (new Exception("m_sName undefined or empty!"));
                }

                bRC = true;
            }
            catch (Exception exc) {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[Validate] {0}", exc);

                string sError = String.Format("Bad Alert data item, error [{0}]",
                    exc.Message);

                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[Validate] <== bRC [{0}]", bRC);

            return (bRC);
        }
    } //end class Alert
} //end namespace QuataTec
