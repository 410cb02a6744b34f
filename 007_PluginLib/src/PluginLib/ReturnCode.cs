using System.Linq;

namespace PluginLib
{
    /// <summary> Return code enumeration.
    /// </summary>
    public enum ReturnCode : uint
    {
        RC_SUCCESS = 0, // Function succeeded.
        RC_ACCESS_DENIED, // Either one of our functions or API call failed because of Security ACL.
        RC_FAILURE, // Some other Win32 API call failed.
        RC_INVALID_ARG, // Plugin recieved an invalid argument.
        RC_INVALID_OP, // Internal plugin state is preventing operation from succeeding.
        RC_RESOURCE_NOT_FOUND, // Requested resource / key / file wasn't found.
        RC_UNTRUSTED_FILE, // Specified file is not signed by OEM key.
        XmlStructureError, // Server data does not have the expected structure.
        OptionalTargetMissing, // An optional dependency target is not on this machine.
        MachDependError, // A machine value needed by a dependency check could not be read.
        /// <summary>
        /// Marks the end of the range. New codes go before it, and each needs an entry in Plugin's
        /// string table.
        /// </summary>
        RC_LAST, // Do not use for function result. Last enum marker.
        // Names the other parts use
        Success = RC_SUCCESS, SC_SUCCESS = RC_SUCCESS, ArgumentError = RC_INVALID_ARG,
        RC_PLUGIN_PROCESS_DATA_FAILED = RC_FAILURE
    };
}
