/*
 * Describes one machine dependency: a target kind, a comparison operator, the data to compare
 * against, whether the target is required, and optional 32- and 64-bit paths. Two static tables,
 * filled once by the static constructor, map text tokens for targets and operators to enum values.
 * SetTarget and SetOp look raw strings up in these tables, and SetTargetReq accepts only "yes" or
 * "no". On a bad value, each of these three setters stores null and appends an ErrorList message.
 * Validate, reached through Valid, requires every setting but demands Path only for some targets,
 * and GetProperPath picks which path applies on the running system.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace QuataTec {
    /// <summary>
    /// Machine Depenency class
    /// </summary>
    public class MachDepends {
        /// <summary>
        /// One static trace source shared by every MachDepends instance.
        /// </summary>
        static private TraceSource tsTracer = new TraceSource("QuataTec.MachDepends");

        /// <summary>
        /// Token-to-target table; keys match case-sensitively with the default string comparer, so
        /// "OS_VER" is not found while "os_ver" is.
        /// </summary>
        static private Dictionary<string, DependsTarget> m_dicTarget =
            new Dictionary<string, DependsTarget>();

        /// <summary>
        /// Operator tokens are the literal symbols, for example "&lt;=" maps to DO_LTE.
        /// </summary>
        static private Dictionary<string, DependsOp> m_dicOp = new Dictionary<string, DependsOp>();

        // Constructor
        static MachDepends() {
            // Runs once, before the class is first used. Dictionary.Add throws on a duplicate key,
            // so each token added here must be unique.
            tsTracer.TraceInformation("[static MachDepends] ==>");

            m_dicTarget.Add("bios_ver", DependsTarget.DT_BIOS_VER);
            m_dicTarget.Add("com_obj", DependsTarget.DT_COM_OBJ);
            m_dicTarget.Add("file_date", DependsTarget.DT_FILE_DATE);
            m_dicTarget.Add("file_size", DependsTarget.DT_FILE_SIZE);
            m_dicTarget.Add("file_ver", DependsTarget.DT_FILE_VER);
            m_dicTarget.Add("os_ver", DependsTarget.DT_OS_VER);
            m_dicTarget.Add("part_num", DependsTarget.DT_PART_NUM);
            m_dicTarget.Add("reg_dword", DependsTarget.DT_REG_DWORD);
            m_dicTarget.Add("reg_string", DependsTarget.DT_REG_STRING);
            m_dicTarget.Add("pnp_device", DependsTarget.DT_PNP_DEVICE);
            m_dicTarget.Add("batt_num_acpi", DependsTarget.DT_BATT_NUM_ACPI);
            m_dicTarget.Add("batt_num_wmi", DependsTarget.DT_BATT_NUM_WMI);
            m_dicTarget.Add("ec_ver", DependsTarget.DT_EC_VER);
            
            m_dicOp.Add("<", DependsOp.DO_LT);
            m_dicOp.Add("<=", DependsOp.DO_LTE);
            m_dicOp.Add(">", DependsOp.DO_GT);
            m_dicOp.Add(">=", DependsOp.DO_GTE);
            m_dicOp.Add("==", DependsOp.DO_EQ);
            m_dicOp.Add("!=", DependsOp.DO_NE);

            tsTracer.TraceInformation("[static MachDepends] <==");
        }

        /// <summary>
        /// Members
        /// </summary>
        private LinkedList<string> m_listErrors = new LinkedList<string>();

        /// <summary>
        /// Used on 32-bit systems, and on 64-bit ones whenever Path64 is empty.
        /// </summary>
        private string m_sPath;
        private string m_sPath64;
        /// <summary>
        /// Null until a successful SetOp; an unknown token sets it back to null, and m_dtTarget
        /// behaves the same way with SetTarget.
        /// </summary>
        private Nullable<DependsOp> m_doOp;
        private string m_sData;
        private string m_sDataId;
        private Nullable<DependsTarget> m_dtTarget;
        /// <summary>
        /// Defaults to true, so a dependency never given a required flag is treated as required;
        /// only an unrecognised SetTargetReq value makes it null.
        /// </summary>
        private Nullable<bool> m_bTargetReq = true;

        public string Data {
            get { return (m_sData); }
            set { m_sData = value; }
        }

        public string DataId {
            get { return (m_sDataId); }
            set { m_sDataId = value; }
        }

        public LinkedList<string> ErrorList {
            get { return (m_listErrors); }
        }

        public Nullable<DependsOp> Op {
            get { return (m_doOp); }
        }

        public string Path {
            get { return (m_sPath); }
            set { m_sPath = value; }
        }

        public string Path64 {
            get { return (m_sPath64); }
            set { m_sPath64 = value; }
        }

        public Nullable<MachDepends.DependsTarget> Target {
            get { return (m_dtTarget); }
        }

        public Nullable<bool> TargetReq {
            get { return (m_bTargetReq); }
        }

        /// <summary>
        /// Each read runs Validate, so reading it on an invalid dependency appends another
        /// ErrorList message.
        /// </summary>
        public bool Valid {
            get { return Validate(); }
        }

        /// <summary>
        /// DependsOp
        /// </summary>
        public enum DependsOp {
            /// <summary>
            /// The FilterLib names below are aliases with the same underlying values, so
            /// DependsOp.LessThan equals DO_LT. Converting such a value to text may yield either
            /// name, which affects how Op appears in Dump output.
            /// </summary>
            DO_LT,
            DO_LTE,
            DO_GT,
            DO_GTE,
            DO_EQ,
            DO_NE,
            // Names FilterLib uses
            LessThan = DO_LT, LessThanOrEqual = DO_LTE, GreaterThan = DO_GT, GreaterThanOrEqual = DO_GTE,
            Equal = DO_EQ, NotEqual = DO_NE
        }

        public enum DependsTarget {
            /// <summary>
            /// Each DT_ value has a token in m_dicTarget; SerialNumConv and SerialNumChar are
            /// aliases of the ACPI and WMI battery targets.
            /// </summary>
            DT_BIOS_VER,
            DT_COM_OBJ,
            DT_FILE_DATE,
            DT_FILE_SIZE,
            DT_FILE_VER,
            DT_OS_VER,
            DT_PART_NUM,
            DT_REG_DWORD,
            DT_REG_STRING,
            DT_PNP_DEVICE,
            DT_BATT_NUM_ACPI,
            DT_BATT_NUM_WMI,
            DT_EC_VER,
            // Names FilterLib uses
            BiosVer = DT_BIOS_VER, ComObjectVer = DT_COM_OBJ, FileDate = DT_FILE_DATE, FileSize = DT_FILE_SIZE,
            FileVer = DT_FILE_VER, OsVer = DT_OS_VER, PartNum = DT_PART_NUM, RegDword = DT_REG_DWORD,
            RegString = DT_REG_STRING, PnPDevice = DT_PNP_DEVICE, SerialNumConv = DT_BATT_NUM_ACPI,
            SerialNumChar = DT_BATT_NUM_WMI, EcVer = DT_EC_VER
        }

        /// <summary>
        /// MachDepends constructor
        /// </summary>
        public MachDepends() {
            tsTracer.TraceInformation("[MachDepends] ==>");

            tsTracer.TraceInformation("[MachDepends] <==");
        }

        public void Dump() {
            tsTracer.TraceInformation("*** Begin Dump MachDepends ***");

            tsTracer.TraceInformation("Data [{0}]", Data);
            tsTracer.TraceInformation("DataId [{0}]", DataId);
            tsTracer.TraceInformation("Op [{0}]", Op);
            tsTracer.TraceInformation("Path [{0}]", Path);
            tsTracer.TraceInformation("Path64 [{0}]", Path64);
            tsTracer.TraceInformation("Target [{0}]", Target);
            // Reading Valid here runs Validate and can add an ErrorList entry.
            tsTracer.TraceInformation("Valid [{0}]", Valid);

            tsTracer.TraceInformation("*** End Dump MachDepends ***");

            return;
        }

        public string GetProperPath() {
            tsTracer.TraceInformation("[GetProperPath] ==> m_sPath [{0}] m_sPath64 [{1}]",
                m_sPath, m_sPath64);

            string sPath = m_sPath;

            // Path64 wins only when PluginLib.Util.On64BitWindows() returns true and Path64 is
            // non-empty; otherwise Path is returned as is, even when null. Example: Path "x" and
            // an empty Path64 on 64-bit give "x".
            if (PluginLib.Util.On64BitWindows() && !String.IsNullOrEmpty(m_sPath64)) {
                sPath = m_sPath64;
            }

            tsTracer.TraceInformation("[GetProperPath] <== sPath [{0}]", sPath);

            return (sPath);
        }

        public Nullable<DependsOp> SetOp(string sValue) {
            tsTracer.TraceInformation("[SetOp] ==> sValue [{0}]", sValue);

            try {
                // An unknown token makes the indexer throw KeyNotFoundException, handled below; a
                // null token raises ArgumentNullException instead, which this catch does not
                // handle.
                m_doOp = m_dicOp[sValue];
            }
            catch (KeyNotFoundException exc) {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[SetOp] {0}", exc);

                m_doOp = null;

                string sError = String.Format("Bad Operator value [{0}], error [{1}]",
                    sValue, exc.Message);

                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetOp] <== m_doOp [{0}]", m_doOp);

            return (m_doOp);
        }

        /// <summary>
        /// Set depends target
        /// </summary>
        /// <param name="sValue">string</param>
        public Nullable<MachDepends.DependsTarget> SetTarget(string sValue) {
            tsTracer.TraceInformation("[SetTarget] ==> sValue [{0}]", sValue);

            try {
                // Same lookup pattern as SetOp: "reg_dword" gives DT_REG_DWORD, while "REG_DWORD"
                // is rejected and recorded in ErrorList.
                m_dtTarget = m_dicTarget[sValue];
            }
            catch (KeyNotFoundException exc) {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[SetTarget] {0}", exc);

                m_dtTarget = null;

                string sError = String.Format("Bad Target value [{0}], error [{1}]", sValue,
                    exc.Message);

                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetTarget] <== m_dtTarget [{0}]", m_dtTarget);

            return (m_dtTarget);
        }

        public Nullable<bool> SetTargetReq(string sValue) {
            tsTracer.TraceInformation("[SetTargetReq] ==> sValue [{0}]", sValue);

            // Exact, case-sensitive match: "Yes" or " yes" falls to the error branch and leaves
            // the flag null, which later fails Validate.
            if (sValue == "yes") {
                m_bTargetReq = true;
            }
            else if (sValue == "no") {
                m_bTargetReq = false;
            }
            else {
                tsTracer.TraceEvent(TraceEventType.Warning, 0,
                    "Invalid <depends_target_req> value [{0}]", sValue);

                m_bTargetReq = null;

                string sError = String.Format("Bad Target Required value [{0}]", sValue);

                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[SetTarget] <== m_bTargetReq [{0}]", m_bTargetReq);

            return (m_bTargetReq);
        }

        private bool Validate() {
            tsTracer.TraceInformation("[Validate] ==>");

            // Checks stop at the first failure, so one call records at most one message.
            bool bRC = false;

            try {
                if (m_doOp == null) {
                    throw (new Exception("m_doOp undefined!"));
                }

                if (m_dtTarget == null) {
                    throw (new Exception("m_dtTarget undefined!"));
                }

                if (m_bTargetReq == null) {
                    throw (new Exception("m_bTargetReq undefined!"));
                }

                if (String.IsNullOrEmpty(m_sDataId)) {
                    throw (new Exception("m_sDataId undefined or empty!"));
                }

                if (String.IsNullOrEmpty(m_sData)) {
                    throw (new Exception("m_sDependsData undefined or empty!"));
                }

                // Path may be empty only for BIOS, OS, part number, PnP device, both battery and
                // EC targets; COM object, file and registry targets need it. Example: DT_OS_VER
                // with no path passes, while DT_FILE_SIZE with no path fails. Path64 is never
                // required.
                if (String.IsNullOrEmpty(m_sPath)) {
                    // Matching the nullable against enum constants works here because m_dtTarget
                    // was already checked for null above.
                    switch (m_dtTarget) {
                        case DependsTarget.DT_BIOS_VER:
                        case DependsTarget.DT_OS_VER:
                        case DependsTarget.DT_PART_NUM:
                        case DependsTarget.DT_PNP_DEVICE:
                        case DependsTarget.DT_BATT_NUM_ACPI:
                        case DependsTarget.DT_BATT_NUM_WMI:
                        case DependsTarget.DT_EC_VER:
                            break;
                        default:
                            throw (new Exception("m_sDependsPath undefined or empty!"));
                    }
                }

                bRC = true;
            }
            catch (Exception exc) {
                tsTracer.TraceEvent(TraceEventType.Warning, 0, "[Validate] {0}", exc);

                string sError = String.Format("Bad Machine Dependency data item [{0}]",
                    exc.Message);

                m_listErrors.AddLast(sError);
            }

            tsTracer.TraceInformation("[Validate] <== bRC [{0}]", bRC);

            return (bRC);
        }
    } //end class MachDepend
} //end namespace QuataTec
