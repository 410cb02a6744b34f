using System;
using System.Management;
using System.Security;

namespace libGalbeNexInfo
{
    class CWMIConnection
    {
        #region Member
        private ManagementScope connectionScope;
        private ConnectionOptions options;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for CWMIConnection
        /// </summary>
        public CWMIConnection()
        {
            EstablishConnection(null, null, null, Environment.MachineName);
        }

        public CWMIConnection(string userName, string password, string domain, string machineName)
        {
            EstablishConnection(userName, password, domain, machineName);
        }

        private void EstablishConnection(String userName, String password, String domain, String machineName)
        {
            // Sets up the connection to the Access WMI and connects to the 
            // selected machine. See documentation for more information.
            options = SetConnectionOptions();

            if (domain != null || userName != null)
            {
                options.Username = domain + "\\" + userName;
                options.Password = password;
            }

            connectionScope = SetConnectionScope(machineName, options);
        }
        #endregion

        #region Property

        public ManagementScope GetConnectionScope
        {
            get { return connectionScope; }
        }

        public ConnectionOptions GetOptions
        {
            get { return options; }
        }
        #endregion


        public static ConnectionOptions SetConnectionOptions()
        {
            
            return  new ConnectionOptions
                        {
                            Impersonation = System.Management.ImpersonationLevel.Impersonate,
                            Authentication = System.Management.AuthenticationLevel.Default,
                            // Specifies whether privileges should be enabled or not 
                            EnablePrivileges = true,
                        };
        }

        public static ManagementScope SetConnectionScope(String machineName, ConnectionOptions options)
        {
        
            //sets the connection for the selected machine and the assigned major BIOS namespace
            ManagementScope connectScope = new ManagementScope();
            connectScope.Path = new ManagementPath("\\\\" + machineName + "\\root\\CIMV2");
            connectScope.Options = options;

            try
            {
                connectScope.Connect();
            }
            catch (ManagementException e)
            {
                e.ToString();
                // Error attempting to connect to the selected machine
            }

            return connectScope;
        }
    }

}
