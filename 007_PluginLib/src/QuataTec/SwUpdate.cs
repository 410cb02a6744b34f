/*
 * Models one software update entry together with its display state. Raw text values go through the
 * Set methods, which parse them into nullable fields; on bad input they leave the field null and
 * append a message to ErrorList instead of throwing. Reading Valid runs Validate, which requires
 * the parsed fields plus data id, description, name, URL and version to be set and the hash to be
 * 16 bytes. Validate also logs its failure to ErrorList. The lbl and Is properties hold display
 * text and visibility flags and raise change notifications through Notify, while CompareTo orders
 * items by Posted date.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Alerts;
using System.Diagnostics;
using System.Linq;

namespace QuataTec
{
    [Serializable]
    public class SwUpdate : SwUpdates.SwUpdatePersistentMembers, IComparable
    {
        #region Nested Types

        /// <summary>
        /// The Application, Bios, Driver and Utility names are aliases with the same underlying
        /// values as the CAT_ names, so CategoryType.Driver == CategoryType.CAT_DRIVER.
        /// </summary>
        public enum CategoryType
        {
            CAT_APPLICATION,
            CAT_BIOS,
            CAT_DRIVER,
            CAT_UTILITY,
            // Names the SwUpdates plugin uses
            Application = CAT_APPLICATION, Bios = CAT_BIOS, Driver = CAT_DRIVER, Utility = CAT_UTILITY
        }

        #endregion

        #region Constructors

        public SwUpdate()
        {
        }

        /// <summary>
        /// Runs once before SwUpdate is first used. tsTracer is already set here because static
        /// field initializers run before the static constructor body. The keys are lowercase and
        /// the dictionary uses the default case-sensitive comparer, so "driver" maps to CAT_DRIVER
        /// but "Driver" does not.
        /// </summary>
        static SwUpdate()
        {
            tsTracer.TraceInformation("[static SwUpdate] ==>");

            m_dictNameToCategory =
            new Dictionary<string, CategoryType>(4);

            m_dictNameToCategory.Add("application", CategoryType.CAT_APPLICATION);
            m_dictNameToCategory.Add("bios", CategoryType.CAT_BIOS);
            m_dictNameToCategory.Add("driver", CategoryType.CAT_DRIVER);
            m_dictNameToCategory.Add("utility", CategoryType.CAT_UTILITY);

            tsTracer.TraceInformation("[static SwUpdate] <==");
        }

        #endregion

        #region Properties

        #region lblVersion

        /// <summary>
        /// Each display setter stores the value and raises a notification under its own name, even
        /// when the value is unchanged. The name string must match the property name for listeners
        /// to match it.
        /// </summary>
        public string lblVersion
        {
            get { return m_slblVersion; }
            set 
            { 
                m_slblVersion = value;
                Notify("lblVersion");
            }
        }

        #endregion

        #region lblDownloadSize

        public string lblDownloadSize
        {
            get { return m_slblDownloadSize; }
            set 
            {
                m_slblDownloadSize = value;
                Notify("lblDownloadSize");
            }
        }

        #endregion

        #region lblReleasedDate

        public string lblReleasedDate
        {
            get { return m_slblReleasedDate; }
            set 
            { 
                m_slblReleasedDate = value; 
                Notify("lblReleasedDate");
            }
        }

        #endregion

        #region lblCriticalUpdateMsg

        public string lblCriticalUpdateMsg
        {
            get { return m_slblCriticalUpdateMsg; }
            set 
            { 
                m_slblCriticalUpdateMsg = value;
                Notify("lblCriticalUpdateMsg");
            }
        }

        #endregion


        #region lblHtmlDesc

        /// <summary>
        /// Unlike the other display properties, this setter raises no notification.
        /// </summary>
        public string lblHtmlDesc
        {
            get { return m_slblHtmlDesc; }
            set { m_slblHtmlDesc = value; }
        }

        #endregion

        #region IsDetailVisible

        public bool IsDetailVisible
        {
            get { return m_sIsDetailVisible; }
            set
            {
                m_sIsDetailVisible = value;
                Notify("IsDetailVisible");
            }
        }

        #endregion

        #region IsDownloadIconVisible

        public bool IsDownloadIconVisible
        {
            get { return m_sIsDownloadIconVisible; }
            set 
            { 
                m_sIsDownloadIconVisible = value;
                Notify("IsDownloadIconVisible");
            }
        }

        #endregion

        #region IsCancelIconVisible

        public bool IsCancelIconVisible
        {
            get { return m_sIsCancelIconVisible; }
            set 
            { 
                m_sIsCancelIconVisible = value;
                Notify("IsCancelIconVisible");
            }
        }

        #endregion

        #region IsRejectIconVisible

        public bool IsRejectIconVisible
        {
            get { return m_sIsRejectIconVisible; }
            set 
            { 
                m_sIsRejectIconVisible = value;
                Notify("IsRejectIconVisible");
            }
        }

        #endregion

        #region IsPlusIconVisible

        public bool IsPlusIconVisible
        {
            get { return m_sIsPlusIconVisible; }
            set 
            { 
                m_sIsPlusIconVisible = value;
                Notify("IsPlusIconVisible");
            }
        }

        #endregion

        #region IsShowRejected

        public bool IsShowRejected
        {
            get { return m_sIsShowRejected; }
            set
            {
                m_sIsShowRejected = value;
                Notify("IsShowRejected");
            }
        }
        #endregion

        #region IsPkgExist

        public bool IsPackageExist
        {
            get { return m_sIsPackageExist; }
            set
            {
                m_sIsPackageExist = value;
                Notify("IsPackageExist");
            }
        }

        #endregion

        #region IsPkgDownComplete

        public bool IsPackageDownComplete
        {
            get { return m_sIsPackageDownComplete; }
            set
            {
                m_sIsPackageDownComplete = value;
                Notify("IsPackageDownComplete");
            }
        }

        #endregion

        #region IsPkgDownload

        public bool IsPackageDownload
        {
            get { return m_sIsPackageDownload; }
            set
            {
                m_sIsPackageDownload = value;
                Notify("IsPackageDownload");
            }
        }

        #endregion

        #region slblPersentString

        /// <summary>
        /// How many are download
        /// </summary>
        public string slblPersentString
        {
            get { return m_slblPersentString; }
            set
            {
                m_slblPersentString = value;
                Notify("slblPersentString");
            }
        }

        #endregion

        #region nPercentageValue

        public int nPercentageValue
        {
            get { return m_nPercentageValue; }
            set
            {
                m_nPercentageValue = value;
                Notify("nPercentageValue");
            }
        }

        #endregion

        #region Category

        /// <summary>
        /// Assigning here bypasses the name lookup and error recording that SetCategory performs;
        /// null means no category is known.
        /// </summary>
        public CategoryType? Category
        {
            get
            {
                return m_nCategory;
            }
            set
            {
                m_nCategory = value;
            }
        }

        #endregion

        #region Critical

        /// <summary>
        /// With SetPriority capping values at 10, only priorities 8, 9 and 10 count as critical,
        /// and a missing or rejected priority gives false. For example, "9" makes this true and "7"
        /// false.
        /// </summary>
        public bool Critical
        {
            get
            {
                bool bRC = false;

                if (m_nPriority.HasValue &&
                   ((int)m_nPriority.Value >= 8))  // m_nPriority <= 10, m_nPriority >= 8
                {
                    bRC = true;
                }
                return bRC;
            }
        }
        #endregion

        #region DataId

        public string DataId
        {
            get { return m_sDataId; }
            set { m_sDataId = value; }
        }

        #endregion

        #region DependenciesMet

        public bool DependenciesMet
        {
            get { return m_bDependenciesMet; }
            set { m_bDependenciesMet = value; }
        }

        #endregion

        #region DependsShow

        /// <summary>
        /// The actual value of the DependsShow element found in the XML database file.
        /// </summary>
        public LinkedList<string> DependsShow
        {
            // Returns the list field itself, so a caller's changes alter this item. SetDependsShow
            // swaps in a new list, and a reference taken before that keeps the old one.
            get { return m_listDependsShow; }
        }

        #endregion

        #region ErrorList

        /// <summary>
        /// Messages only accumulate: each failed Set call and each failed Validate adds one, and
        /// nothing here removes them. Reading Valid twice on a bad item therefore adds two entries.
        /// </summary>
        public LinkedList<string> ErrorList
        {
            get { return m_listErrors; }
        }

        #endregion

        #region HtmlDesc

        public string HtmlDesc
        {
            get { return m_sHtmlDesc; }
            set { m_sHtmlDesc = value; }
        }

        #endregion

        #region Name


        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        #endregion

        #region PackageHash

        /// <summary>
        /// Returns the decoded array itself, or null when none has been set or decoding failed.
        /// </summary>
        public byte[] PackageHash
        {
            get { return m_abPackageHash; }
        }

        #endregion

        #region PackageSize

        /// <summary>
        /// Null until SetPackageSize succeeds with a value of 1 or more.
        /// </summary>
        public uint? PackageSize
        {
            get { return m_nPackageSize; }
        }

        #endregion

        #region PackageUrl

        public string PackageUrl
        {
            get { return m_sPackageUrl; }
            set { m_sPackageUrl = value; }
        }

        #endregion

        #region Posted

        /// <summary>
        /// Null until SetPosted parses a date; CompareTo orders items on this value.
        /// </summary>
        public DateTime? Posted
        {
            get { return m_dtPosted; }
        }

        #endregion

        #region Priority

        /// <summary>
        /// Determines the actual priority of the update.
        /// </summary>
        public ushort? Priority
        {
            get { return m_nPriority; }
        }

        #endregion

        #region RebootReq

        /// <summary>
        /// Becomes null after SetRebootReq gets anything but "yes" or "no".
        /// </summary>
        public bool? RebootReq
        {
            get { return m_bRebootReq; }
        }

        #endregion

        #region SetupArgs

        public string SetupArgs
        {
            get { return m_sSetupArgs; }
            set { m_sSetupArgs = value; }
        }

        #endregion

        #region UninstalledCritical

        public bool UninstalledCritical
        {
            get
            {
                // All three must hold; with no priority set, Critical is false and so is this
                // result.
                return (DependenciesMet && !Ignore && Critical);
            }
        }

        #endregion

        #region Valid
        public bool Valid
        {
            // Each read reruns Validate, which traces and, when a check fails, appends another
            // message to ErrorList, so this getter has side effects.
            get { return Validate(); }
        }

        #endregion

        #region Version

        /// <summary>
        /// Starts as an empty string, which Validate rejects until a version is assigned.
        /// </summary>
        public String Version
        {
            get { return m_sVersion; }
            set { m_sVersion = value; }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Returns 1 when this item is older than the other, so it goes after it, and 0 when both
        /// dates are equal or both missing. A null argument gives -1, and an argument that is not a
        /// SwUpdate makes the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object oSwUpdate)
        {
            tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[CompareTo] ==> oSwUpdate [{0}] ", oSwUpdate);

            // The default -1 also covers an item that is newer than the other, or dated while the
            // other is not, placing it first.
            int nResult = -1;
            if (oSwUpdate != null)
            {
                //
                // Intentionally sorted in reverse order of date, to init a list view box.
                //
                SwUpdate swuAlt = (SwUpdate)oSwUpdate;

                tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[CompareTo] ==> m_dtPosted [{0}] alt.m_dtPosted", this.m_dtPosted, swuAlt.m_dtPosted);

                // Comparisons with a null Posted date are false in C#, so undated items are
                // handled explicitly: they sort after dated items and equal to each other.
                if (this.m_dtPosted < swuAlt.m_dtPosted ||
                    (!this.m_dtPosted.HasValue && swuAlt.m_dtPosted.HasValue))
                {
                    nResult = 1;
                }
                else if (this.m_dtPosted == swuAlt.m_dtPosted)
                {
                    nResult = 0;
                }
            }

            tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[CompareTo] <== nResult [{0}]", nResult);
            return nResult;
        }

        /// <summary>
        /// Writes every field to the trace source. Because it reads Valid, dumping an invalid item
        /// also adds a message to ErrorList.
        /// </summary>
        public void Dump()
        {
            tsTracer.TraceInformation("*** Begin Dump SwUpdate ***");

            tsTracer.TraceInformation("Category [{0}]", Category);
            tsTracer.TraceInformation("DataId [{0}]", DataId);

            foreach (string sDependsShow in DependsShow)
            {
                tsTracer.TraceInformation("DependsShow [{0}]", sDependsShow);
            }

            tsTracer.TraceInformation("HtmlDesc [{0}]", HtmlDesc);
            tsTracer.TraceInformation("Ignore [{0}]", Ignore);
            tsTracer.TraceInformation("Name [{0}]", Name);
            tsTracer.TraceInformation("PackageHash [{0}]", PackageHash);
            tsTracer.TraceInformation("PackageSize [{0}]", PackageSize);
            tsTracer.TraceInformation("PackageUrl [{0}]", PackageUrl);
            tsTracer.TraceInformation("Posted [{0}]", Posted);
            tsTracer.TraceInformation("Priority [{0}]", Priority);
            tsTracer.TraceInformation("RebootReq [{0}]", RebootReq);
            tsTracer.TraceInformation("SetupArgs [{0}]", SetupArgs);
            tsTracer.TraceInformation("Version [{0}]", Version);
            tsTracer.TraceInformation("Valid [{0}]", Valid);

            tsTracer.TraceInformation("*** End Dump SwUpdate ***");
        }

        public ushort SetDependsShow(string sValue)
        {
            tsTracer.TraceInformation("[SetDependsShow] ==> sValue [{0}]", sValue);

            // A null separator array splits on white space, and RemoveEmptyEntries drops the empty
            // pieces between runs of spaces. N_MAX_DEPENDS caps the result at 10 entries, with the
            // last one holding the rest of the text. For example, "a  b c" yields a, b and c and
            // returns 3. A blank string returns 0 and keeps the previous list, and a null value
            // throws out of this method.
            string[] arrDependencies = sValue.Split((char[])null, N_MAX_DEPENDS, StringSplitOptions.RemoveEmptyEntries);
            if (arrDependencies.Length > 0)
            {
                m_listDependsShow = new LinkedList<string>(arrDependencies);
            }

            ushort nDependencies = (ushort)arrDependencies.Length;
            tsTracer.TraceInformation("[SetDependsShow] <== nDependencies [{0}]", nDependencies);
            return nDependencies;
        }

        public CategoryType? SetCategory(string sValue)
        {
            tsTracer.TraceInformation("[SetCategory] ==> sValue [{0}]", sValue);

            // Cleared first so that a failed lookup leaves it null. An unknown key throws
            // KeyNotFoundException and a null key throws ArgumentNullException; both are caught,
            // traced as warnings and added to ErrorList.
            m_nCategory = null;

            // Catch the case of unknown Name value.

            try
            {
                m_nCategory = m_dictNameToCategory[sValue];
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex);

                String sError = String.Format("Bad Category value [{0}], error [{1}]", sValue, ex.Message);
                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetCategory] <== m_nCategory [{0}]", m_nCategory);
            return m_nCategory;
        }

        public byte[] SetPackageHash(string sHashBase64)
        {
            tsTracer.TraceInformation("[SetPackageHash] ==> sHashBase64 [{0}]", sHashBase64);

            try
            {
                // Decodes standard Base64, and a null or malformed value sets the hash to null and
                // records an error. Validate later requires exactly 16 bytes, which is what a
                // 24-character string ending in "==" decodes to.
                m_abPackageHash = Convert.FromBase64String(sHashBase64);
            }
            catch (Exception ex)
            {
                m_abPackageHash = null;
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex);

                String sError = String.Format("Bad PackageHash value [{0}], error [{1}]", sHashBase64, ex.Message);
                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetPackageHash] <==");
            return m_abPackageHash;
        }

        public uint? SetPackageSize(string sValue)
        {
            tsTracer.TraceInformation("[SetPackageSize] ==> sValue [{0}]", sValue);

            // Cleared first so any failure leaves it null. Parse throws FormatException for text
            // that is not a whole number, OverflowException outside 0 to 4294967295, and
            // ArgumentNullException on null; the check below then rejects 0. So "1024" gives 1024,
            // while "0" or "-5" gives null plus an error.
            m_nPackageSize = null;

            try
            {
                uint nPackageSize = UInt32.Parse(sValue);
                if (nPackageSize < 1)
                {
                    throw new ArgumentException("Invalid package size: " + sValue);
                }
                m_nPackageSize = nPackageSize;
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "{0}", ex);

                String sError = String.Format("Bad Package Size value [{0}], error [{1}]", sValue, ex.Message);
                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetPackageSize] <== m_nPackageSize [{0}]", m_nPackageSize);
            return m_nPackageSize;
        }

        /// <summary>
        /// Sets the date posted.
        /// </summary>
        /// <returns>The date posted, or null if the value could not be parsed</returns>
        public DateTime? SetPosted(string sValue)
        {
            tsTracer.TraceInformation("[SetPosted] ==> sValue [{0}]", sValue);

            // Util.StringToDate expects three slash-separated numbers in month/day/year order and
            // sets no time of day. A wrong part count, a non-numeric part or an impossible day or
            // month throws, leaving the field null and adding an error.
            m_dtPosted = null;

            try
            {
                m_dtPosted = Util.StringToDate(sValue);
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[SetPosted] {0}", ex);

                String sError = String.Format("Bad Posted value [{0}], error [{1}]", sValue, ex.Message);
                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetPosted] <== m_dtPosted [{0}]", m_dtPosted);
            return m_dtPosted;
        }

        public ushort? SetPriority(string sValue)
        {
            tsTracer.TraceInformation("[SetPriority] ==> sValue [{0}]", sValue);

            // Accepts 0 through N_MAX_PRIORITY (10). "11" fails the range check, while "-1" or
            // "70000" fail in UInt16.Parse with OverflowException; each leaves the field null and
            // records an error.
            m_nPriority = null;

            try
            {
                ushort nPriority = UInt16.Parse(sValue);
                if (nPriority > N_MAX_PRIORITY)
                {
                    throw new ArgumentException("Invalid priority: " + sValue);
                }
                m_nPriority = nPriority;
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[SetPriority] {0}", ex);

                String sError = String.Format("Bad Priority value [{0}], error [{1}]", sValue, ex.Message);
                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetPriority] <== m_nPriority [{0}]", m_nPriority);
            return m_nPriority;
        }

        public bool? SetRebootReq(string sValue)
        {
            tsTracer.TraceInformation("[SetRebootReq] ==> sValue [{0}]", sValue);

            m_bRebootReq = null;

            // The match is exact and case-sensitive, so "Yes" or " yes" falls to the default. That
            // path records an error but, unlike the other setters, writes no warning trace.
            switch (sValue)
            {
                case "yes":
                    {
                        m_bRebootReq = true;
                        break;
                    }

                case "no":
                    {
                        m_bRebootReq = false;
                        break;
                    }

                default:
                    {
                        String sError = String.Format("Bad Reboot Required value [{0}]", sValue);
                        m_listErrors.AddLast(sError);
                        break;
                    }
            }

            tsTracer.TraceInformation("[SetRebootReq] <== m_bRebootReq [{0}]", m_bRebootReq);
            return m_bRebootReq;
        }

        public override string ToString()
        {
            tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[ToString] ==>");

            // Returns an empty string rather than null when no name is set.
            string sResult = (m_sName == null) ? "" : m_sName;

            tsTracer.TraceEvent(TraceEventType.Verbose, 0, "[ToString] <== sResult [{0}]", sResult);
            return sResult;
        }

        private bool Validate()
        {
            tsTracer.TraceInformation("[Validate] ==>");

            // Checks run in order and the first failure throws, so each call records only one
            // message, naming the first unset field. For the five string fields, an empty string
            // fails the same as null.
            bool bRC = false;

            try
            {
                if (m_listDependsShow == null)
                {
                    throw new Exception("m_listDependsShow undefined!");
                }

                if (m_bRebootReq == null)
                {
                    throw new Exception("m_bRebootReq undefined!");
                }

                if (m_dtPosted == null)
                {
                    throw new Exception("m_dtPosted undefined!");
                }

                if (m_nCategory == null)
                {
                    throw new Exception("m_nCategory undefined!");
                }

                if (m_abPackageHash == null)
                {
                    throw new Exception("m_abPackageHash undefined!");
                }

                // Any decoded length other than N_PACKAGE_HASH_LENGTH fails here.
                if (m_abPackageHash.Length != N_PACKAGE_HASH_LENGTH)
                {
                    throw new Exception("m_abPackageHash has invalid length: " + m_abPackageHash.Length);
                }

                if (m_nPackageSize == null)
                {
                    throw new Exception("m_nPackageSize undefined!");
                }

                if (m_nPriority == null)
                {
                    throw new Exception("m_nPriority undefined!");
                }

                if (String.IsNullOrEmpty(m_sDataId))
                {
                    throw new Exception("m_sDataId undefined or empty!");
                }

                if (String.IsNullOrEmpty(m_sHtmlDesc))
                {
                    throw new Exception("m_sHtmlDesc undefined or empty!");
                }

                if (String.IsNullOrEmpty(m_sName))
                {
                    throw new Exception("m_sName undefined or empty!");
                }

                if (String.IsNullOrEmpty(m_sPackageUrl))
                {
                    throw new Exception("m_sPackageUrl undefined or empty!");
                }

                if (String.IsNullOrEmpty(m_sVersion))
                {
                    throw new Exception("m_sVersion undefined or empty!");
                }

                bRC = true;
            }
            catch (Exception ex)
            {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[Validate] {0}", ex);

                String sError = String.Format("Bad Software Update data item, error [{0}]", ex.Message);
                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[Validate] <== bRC [{0}]", bRC);
            return bRC;
        }

        #endregion

        #region Data

        /// <summary>
        /// Exact byte length that Validate demands of the decoded package hash.
        /// </summary>
        private const int N_PACKAGE_HASH_LENGTH = 16;
        /// <summary>
        /// Count limit passed to String.Split, so at most 10 dependency entries are kept.
        /// </summary>
        private const int N_MAX_DEPENDS = 10;
        /// <summary>
        /// Upper bound for SetPriority; Critical's threshold of 8 sits inside the range 0 to this
        /// value.
        /// </summary>
        private const UInt16 N_MAX_PRIORITY = 10;

        /// <summary>
        /// Static, so every SwUpdate shares one trace source; what it writes depends on how that
        /// source name is configured.
        /// </summary>
        private static TraceSource tsTracer = new TraceSource("QuataTec.SwUpdate");
        /// <summary>
        /// Filled once by the static constructor and afterwards only read, by SetCategory.
        /// </summary>
        private static Dictionary<String, CategoryType> m_dictNameToCategory;

        private String m_sDataId;
        private Boolean m_bDependenciesMet;
        private Byte[] m_abPackageHash;
        private UInt32? m_nPackageSize;
        private UInt16? m_nPriority;
        private DateTime? m_dtPosted;
        private String m_sHtmlDesc;
        private String m_sName;
        private String m_sPackageUrl;
        private String m_sSetupArgs;
        private CategoryType? m_nCategory; // this is an enumeration generated from the name

        /// <summary>
        /// Starts as false, not null, so Validate's reboot check passes on an item that never
        /// called SetRebootReq.
        /// </summary>
        private Boolean? m_bRebootReq = false;
        private String m_sVersion = "";

        private bool m_sIsDetailVisible;
        private bool m_sIsDownloadIconVisible;
        private bool m_sIsCancelIconVisible;
        /// <summary>
        /// The reject icon and IsShowRejected start true; every other visibility flag starts false.
        /// </summary>
        private bool m_sIsRejectIconVisible = true;
        private bool m_sIsShowRejected = true;
        private bool m_sIsPackageExist;
        private bool m_sIsPackageDownComplete;
        private bool m_sIsPackageDownload;
        private bool m_sIsPlusIconVisible;
        /// <summary>
        /// These public fields back the display properties, and assigning them directly skips
        /// Notify, so no change event is raised.
        /// </summary>
        public string m_slblPersentString = "";
        private int m_nPercentageValue;
        public string m_slblVersion = "";
        public string m_slblDownloadSize = "";
        public string m_slblReleasedDate = "";
        public string m_slblCriticalUpdateMsg = "";
        public string m_slblHtmlDesc = "";

        /// <summary>
        /// Both lists start empty rather than null, so DependsShow and ErrorList can be enumerated
        /// on a fresh item, as Dump does.
        /// </summary>
        private LinkedList<string> m_listDependsShow = new LinkedList<string>();
        private LinkedList<string> m_listErrors = new LinkedList<string>();

        #endregion
    }
}
