/*
 * Static-backed view model for the home page's device panel: power state and consumption, internal
 * temperature, and alert and software-update counts. All instance properties read and write one
 * shared static DeviceInfoModel. The page binds to the single static instance that InitDevice
 * creates, so InitDevice must run before GetViewModel, InitData or any refresh. InitData performs
 * the first full read from the native wrapper, including the BIOS type that decides whether
 * temperature is shown. InitDataUpdateData repeats only the changing readings and reuses that
 * stored type and the image URIs set earlier. GetSwUpatesNum turns counts kept by other plugins
 * into localized text.
 */
using System;
using System.Windows;
using System.Windows.Media;

using RalroVel.Base;
using libGalbeNexInfo.Helper;
using PluginLib.Base;

using PrineNor.Model;
using System.Windows.Threading;
using System.Resources;

//Using related Name Space
using System.Windows.Controls;
using System.Threading;

namespace PrineNor.ViewModel
{
    public class DeviceInfoViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every instance. The one-argument constructor overwrites it and every property
        /// accessor goes through it, so no property works before InitDevice.
        /// </summary>
        public static DeviceInfoModel deviceInfoModel = null;
        /// <summary>
        /// The static methods raise change notifications only on the instance stored here, which
        /// InitDevice also hands to the page as DataContext.
        /// </summary>
        public static DeviceInfoViewModel deviceInfoViewModel = null;
        
        /// <summary>
        /// Last raw byte read from GetInternalsystemTemp; it is shown with a % suffix.
        /// </summary>
        public static byte nInternalSysTemp = 0x00;
        public static String HEALTH_STATUS = String.Empty;
        /// <summary>
        /// Set only by InitData. Refreshes compare against this stored value, so it stays 0 if
        /// InitData has not run.
        /// </summary>
        public static UInt16 usBiosType = 0x00;
        /// <summary>
        /// Only BIOSTYPE_INH_NORMAL and BIOSTYPE_INH_SMARTBAT turn the temperature display on; the
        /// other values leave the display flag as it was.
        /// </summary>
        const UInt16 BIOSTYPE_INH_NORMAL = 0x100;//None AC design
        const UInt16 BIOSTYPE_INH_LEMONT = 0x110;
        const UInt16 BIOSTYPE_INH_SMARTBAT = 0x300;
        const UInt16 BIOSTYPE_INH_NO_THERMISTOR = 0x310; //No Temperature
        const UInt16 BIOSTYPE_INH_ODM = 0x200;      //Internal System temp. 

        /// <summary>
        /// Mirrors the constants above; the comparisons in this class use the constants, not this
        /// enum.
        /// </summary>
        public enum BIOSTYPE : int
        {
            BIOSTYPE_INH_NORMAL = 0x100, //None AC design
            BIOSTYPE_INH_LEMONT = 0x110,
            BIOSTYPE_INH_SMARTBAT = 0x300,
            BIOSTYPE_INH_NO_THERMISTOR = 0x310, //No Temperature
            BIOSTYPE_INH_ODM = 0x200, //Internal System temp. 
        }

        private static Boolean IsPopBatMsgInfo = false;
 
        //HDD and Internal System Temp.Monitor switch instance
        public static Boolean IsInternalsystemTemp = false;

        //Get SENSOR STatus
        public enum SENSOR_STATUS : int
        {
            HDD_STATUS_UNKNOWN = 0x00000000, //UNKNOWN 
            HDD_STATUS_ACTIVE = 0x00000001,//IDE HDD 정상 구동 중 
            HDD_STATUS_HEADPARK = 0x00000002, //IDE HDD 의 Head Parking 발생 
            HDD_STATUS_DISABLE_OFF = 0x00000003, //HDD 이상 
            HDD_STATUS_DISABLE_UNINSTALL = 0x00000004, // 지원하지 않는 Chipset의 ODM 기능이 On 되어 있는 경우 
        }

        //IConsumption 
        public static Boolean ISconsumstat = false;
        /// <summary>
        /// Last value from GetSystemPowerConsumption, shown both as a percentage string and as a
        /// double.
        /// </summary>
        public static long IConsumptions = 0;

        /// <summary>
        /// Sets only the static model. It does not register itself as deviceInfoViewModel;
        /// InitDevice assigns that field right after construction.
        /// </summary>
        public DeviceInfoViewModel(DeviceInfoModel _deviceInfoModel)
        {
            deviceInfoModel = _deviceInfoModel;
        }

        /// <summary>
        /// Registers itself as the static instance but leaves deviceInfoModel untouched, so its
        /// properties use whatever model was created last.
        /// </summary>
        public DeviceInfoViewModel()
        {
            deviceInfoViewModel = this;
        }

        /// <summary>
        /// Every property below follows this pattern. The getter reads the shared model. The setter
        /// writes and raises PropertyChanged only when the new value differs, so repeated refreshes
        /// with equal values do not disturb the bindings.
        /// </summary>
        public String NewalertsNum
        {
            get
            {
                return deviceInfoModel.NewalertsNum;
            }
            set
            {
                if (deviceInfoModel.NewalertsNum != value)
                {
                    deviceInfoModel.NewalertsNum = value;
                    OnPropertyChanged("NewalertsNum");
                }
            }
        }

        public String SoftwareupNum
        {
            get
            {
                return deviceInfoModel.SoftwareupNum;
            }
            set
            {
                if (deviceInfoModel.SoftwareupNum != value)
                {
                    deviceInfoModel.SoftwareupNum = value;
                    OnPropertyChanged("SoftwareupNum");
                }
            }
        }

        public Boolean SoftVisibility
        {
            get
            {
                return deviceInfoModel.SoftVisibility;
            }
            set
            {
                if (deviceInfoModel.SoftVisibility != value)
                {
                    deviceInfoModel.SoftVisibility = value;
                    OnPropertyChanged("SoftVisibility");
                }
            }
        }

        public Boolean WalertsVisibility
        {
            get
            {
                return deviceInfoModel.WalertsVisibility;
            }
            set
            {
                if (deviceInfoModel.WalertsVisibility != value)
                {
                    deviceInfoModel.WalertsVisibility = value;
                    OnPropertyChanged("WalertsVisibility");
                }
            }
        }

        public Boolean SoftVisibility1
        {
            get
            {
                return deviceInfoModel.SoftVisibility1;
            }
            set
            {
                if (deviceInfoModel.SoftVisibility1 != value)
                {
                    deviceInfoModel.SoftVisibility1 = value;
                    OnPropertyChanged("SoftVisibility1");
                }
            }
        }

        public Boolean WalertsVisibility1
        {
            get
            {
                return deviceInfoModel.WalertsVisibility1;
            }
            set
            {
                if (deviceInfoModel.WalertsVisibility1 != value)
                {
                    deviceInfoModel.WalertsVisibility1 = value;
                    OnPropertyChanged("WalertsVisibility1");
                }
            }
        }

        public String SysPowerConsumptions
        {
            get
            {
                return deviceInfoModel.SysPowerConsumptions;
            }
            set
            {
                if (deviceInfoModel.SysPowerConsumptions != value)
                {
                    deviceInfoModel.SysPowerConsumptions = value;
                    OnPropertyChanged("SysPowerConsumptions");
                }
            }
        }

        public Double SysPowerConsumptionsValue
        {
            get
            {
                return deviceInfoModel.SysPowerConsumptionsValue;
            }
            set
            {
                if (deviceInfoModel.SysPowerConsumptionsValue != value)
                {
                    deviceInfoModel.SysPowerConsumptionsValue = value;
                    OnPropertyChanged("SysPowerConsumptionsValue");
                }
            }
        }

        /// <summary>
        /// Brush does not overload ==, so this compares references: assigning a new brush of the
        /// same colour still raises the notification.
        /// </summary>
        public Brush HealthStroke
        {
            get
            {
                return deviceInfoModel.HealthStroke;
            }
            set
            {
                if (deviceInfoModel.HealthStroke != value)
                {
                    deviceInfoModel.HealthStroke = value;
                    OnPropertyChanged("HealthStroke");
                }
            }
        }


        public Boolean BatVisibility
        {
            get
            {
                return deviceInfoModel.BatVisibility;
            }
            set
            {
                if (deviceInfoModel.BatVisibility != value)
                {
                    deviceInfoModel.BatVisibility = value;
                    OnPropertyChanged("BatVisibility");
                }
            }
        }

        public Boolean Bat1Visibility
        {
            get
            {
                return deviceInfoModel.Bat1Visibility;
            }
            set
            {
                if (deviceInfoModel.Bat1Visibility != value)
                {
                    deviceInfoModel.Bat1Visibility = value;
                    OnPropertyChanged("Bat1Visibility");
                }
            }
        }

        /// <summary>
        /// Uri overloads == by value, so the fresh Uri objects InitData creates on each call raise
        /// no notification when the path is unchanged.
        /// </summary>
        public Uri ACDCSource
        {
            get
            {
                return deviceInfoModel.ACDCSource;
            }
            set
            {
                if (deviceInfoModel.ACDCSource != value)
                {
                    deviceInfoModel.ACDCSource = value;
                    OnPropertyChanged("ACDCSource");
                }
            }
        }

        public Uri ACDConnectSource
        {
            get
            {
                return deviceInfoModel.ACDConnectSource;
            }
            set
            {
                if (deviceInfoModel.ACDConnectSource != value)
                {
                    deviceInfoModel.ACDConnectSource = value;
                    OnPropertyChanged("ACDConnectSource");
                }
            }
        }

        public Uri ACDCDisconnectSource
        {
            get
            {
                return deviceInfoModel.ACDCDisconnectSource;
            }
            set
            {
                if (deviceInfoModel.ACDCDisconnectSource != value)
                {
                    deviceInfoModel.ACDCDisconnectSource = value;
                    OnPropertyChanged("ACDCDisconnectSource");
                }
            }
        }

        public Uri TempSource
        {
            get
            {
                return deviceInfoModel.TempSource;
            }
            set
            {
                if (deviceInfoModel.TempSource != value)
                {
                    deviceInfoModel.TempSource = value;
                    OnPropertyChanged("TempSource");
                }
            }
        }

        public Boolean lblTempVisibility
        {
            get
            {
                return deviceInfoModel.lblTempVisibility;
            }
            set
            {
                if (deviceInfoModel.lblTempVisibility != value)
                {
                    deviceInfoModel.lblTempVisibility = value;
                    OnPropertyChanged("lblTempVisibility");
                }
            }
        }

        public Boolean TempVisibility
        {
            get
            {
                return deviceInfoModel.TempVisibility;
            }
            set
            {
                if (deviceInfoModel.TempVisibility != value)
                {
                    deviceInfoModel.TempVisibility = value;
                    OnPropertyChanged("TempVisibility");
                }
            }
        }

        public String InternalTemp
        {
            get
            {
                return deviceInfoModel.InternalTemp;
            }
            set
            {
                if (deviceInfoModel.InternalTemp != value)
                {
                    deviceInfoModel.InternalTemp = value;
                    OnPropertyChanged("InternalTemp");
                }
            }
        }

        /// <summary>
        /// Compared with !=, so a NaN value always counts as changed and raises the notification.
        /// </summary>
        public Double InternalTempValue
        {
            get
            {
                return deviceInfoModel.InternalTempValue;
            }
            set
            {
                if (deviceInfoModel.InternalTempValue != value)
                {
                    deviceInfoModel.InternalTempValue = value;
                    OnPropertyChanged("InternalTempValue");
                }
            }
        }

        public Boolean alertInfoVisibility
        {
            get
            {
                return deviceInfoModel.alertInfoVisibility;
            }
            set
            {
                if (deviceInfoModel.alertInfoVisibility != value)
                {
                    deviceInfoModel.alertInfoVisibility = value;
                    OnPropertyChanged("alertInfoVisibility");
                }
            }
        }

        //Init DeviceInfoModel
        public static void InitDevice()
        {
            LogHelper.WriteWithMethod("Begin");
            // Replaces both statics. Calling it again discards the previous model, and a page
            // still bound to the old view model instance stops receiving updates.
            deviceInfoModel = new DeviceInfoModel();
            deviceInfoViewModel = new DeviceInfoViewModel(deviceInfoModel);
            LogHelper.WriteWithMethod("END");
        }

        public delegate ushort _InitData();
        public delegate byte _GetInternalsystemTemp();
        public delegate ushort _GetDANBatteryStatus();
        public delegate void DelegateSetCurrentTime();


        public static void InitData()
        {
            // These two native calls sit outside the try, so a missing DLL or entry point
            // propagates straight to the caller.
            ISconsumstat = DLLWrapper.GetACOnline();
            IConsumptions = DLLWrapper.GetSystemPowerConsumption();
            // The AC and DC image URIs are stored once here; InitDataUpdateData switches
            // ACDCSource between them instead of creating new ones.
            deviceInfoViewModel.ACDConnectSource = new Uri("UserControlXmal/AC.xaml", UriKind.RelativeOrAbsolute);
            deviceInfoViewModel.ACDCDisconnectSource = new Uri("UserControlXmal/DC.xaml", UriKind.RelativeOrAbsolute);
            // Both branches set the same consumption text, and only the image differs. For
            // example, 42 gives "42%" and 42.0, with AC.xaml when the adapter is online and
            // DC.xaml otherwise.
            if (ISconsumstat)
            {
                deviceInfoViewModel.SysPowerConsumptions = IConsumptions.ToString() + "%";
                deviceInfoViewModel.SysPowerConsumptionsValue = IConsumptions;
                deviceInfoViewModel.ACDCSource = new Uri("UserControlXmal/AC.xaml", UriKind.RelativeOrAbsolute);
            }
            else
            {
                deviceInfoViewModel.SysPowerConsumptions = IConsumptions.ToString() + "%";
                deviceInfoViewModel.SysPowerConsumptionsValue = IConsumptions;
                deviceInfoViewModel.ACDCSource = new Uri("UserControlXmal/DC.xaml", UriKind.RelativeOrAbsolute);
            }//End if (ISconsumstat)

            try
            {
                // Must come first, because the returned BIOS type is stored for every later
                // refresh and decides temperature visibility below.
                usBiosType = DLLWrapper.InitData();

                //status for internal sytem temp
                nInternalSysTemp = DLLWrapper.GetInternalsystemTemp();

                //HDD and Internal System Temp.Monitor switch
                if ((usBiosType == BIOSTYPE_INH_NORMAL) || (usBiosType == BIOSTYPE_INH_SMARTBAT))
                {
                    // For example, 0x300 sets the flag, while 0x310 or 0x200 leaves it unchanged.
                    // Nothing here clears the flag, so once true it stays true for the process.
                    IsInternalsystemTemp = true;
                }

                if (IsInternalsystemTemp)
                {
                    deviceInfoViewModel.TempVisibility = true;
                    deviceInfoViewModel.lblTempVisibility = true;
                    // For example, a reading of 45 becomes the text "45%" and the value 45.0.
                    // TempSource is set only on this first load.
                    deviceInfoViewModel.InternalTemp = nInternalSysTemp.ToString() + "%";
                    deviceInfoViewModel.InternalTempValue = nInternalSysTemp;
                    deviceInfoViewModel.TempSource = new Uri("UserControlXmal/Temp.xaml", UriKind.RelativeOrAbsolute);
                }
                else
                {
                    // Reached only while the flag has never been set; it hides both the value and
                    // its label.
                    deviceInfoViewModel.TempVisibility = false;
                    deviceInfoViewModel.lblTempVisibility = false;
                }//End if (IsInternalsystemTemp)
            }
            catch (Exception ex)
            {
                // Any failure is rethrown to the caller. During HomePage construction this aborts
                // the page, and PrineNorPlugin.Init returns 2.
                throw ex;
            }
        }

        /// <summary>
        /// Refresh counterpart of InitData. It does not call DLLWrapper.InitData; it reuses
        /// usBiosType and switches ACDCSource to the URIs stored by InitData, which are null if
        /// InitData never ran.
        /// </summary>
        public static void InitDataUpdateData()
        {
            LogHelper.WriteWithDateTime("Enter InitDataUpdateData()");

            //Set System Power Consumption
            ISconsumstat = DLLWrapper.GetACOnline();
            IConsumptions = DLLWrapper.GetSystemPowerConsumption();
            if (ISconsumstat)
            {
                deviceInfoViewModel.SysPowerConsumptions = IConsumptions.ToString() + "%";
                deviceInfoViewModel.SysPowerConsumptionsValue = IConsumptions;
                deviceInfoViewModel.ACDCSource = deviceInfoViewModel.ACDConnectSource;
            }
            else
            {
                deviceInfoViewModel.SysPowerConsumptions = IConsumptions.ToString() + "%";
                deviceInfoViewModel.SysPowerConsumptionsValue = IConsumptions;
                deviceInfoViewModel.ACDCSource = deviceInfoViewModel.ACDCDisconnectSource;
            }

            // Only the temperature part is guarded here: its failures are logged and the previous
            // values stay. A failure in the power calls above still propagates to
            // HomestartWindow's caller.
            try
            {
                //status for internal sytem temp
                nInternalSysTemp = DLLWrapper.GetInternalsystemTemp();

                //HDD and Internal System Temp.Monitor switch
                if ((usBiosType == BIOSTYPE_INH_NORMAL) || (usBiosType == BIOSTYPE_INH_SMARTBAT))
                {
                    // Depends on usBiosType from InitData. Without that call the type is 0, and
                    // the flag keeps whatever value InitData left.
                    IsInternalsystemTemp = true;
                }
                
                if (IsInternalsystemTemp)
                {
                    deviceInfoViewModel.TempVisibility = true;
                    deviceInfoViewModel.lblTempVisibility = true;
                    // TempSource is not reassigned here, so the image set by InitData stays.
                    deviceInfoViewModel.InternalTemp = nInternalSysTemp.ToString() + "%";
                    deviceInfoViewModel.InternalTempValue = nInternalSysTemp;
                }
                else
                {
                    deviceInfoViewModel.TempVisibility = false;
                    deviceInfoViewModel.lblTempVisibility = false;
                }//End if (IsInternalsystemTemp)
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }

            LogHelper.WriteWithDateTime("Leave InitDataUpdateData()");
        }

        //Device Maintenance
        public static void GetDeviceInfo()
        {
            // The first load always goes through the full InitData, which rethrows on failure
            // rather than logging.
            InitData();
        }

        public static void GetDeviceInfoUpdateData()
        {
            LogHelper.WriteWithDateTime("Enter GetDeviceInfoUpdateData()");

            // Unlike GetDeviceInfo, this path swallows temperature-read failures after logging
            // them.
            InitDataUpdateData();

            LogHelper.WriteWithDateTime("Leave GetDeviceInfoUpdateData()");
        }

        //2014-5-19 new alert count
        public static void GetSwUpatesNum()
        {
            // Counts are shown only when the shared title equals this exact string. For any other
            // title the text fields keep their current values.
            if ((TssorPcd.IDS_TITLE == "SOLVIMEX QuaneLio"))
            {
                string alertInfo = Alerts.AlertsPlugin.AlertUpdateNums.ToString();
                // Compares the text form, so only a count whose ToString is exactly "0" selects
                // the no-alerts message. Any other value, for example 3, is substituted into the
                // IDS_NUM_ALERTS format and makes the alert info visible.
                if (alertInfo == "0")
                {
                    // FindResource throws if the key is missing from the merged language
                    // dictionaries, and the cast throws if the resource is not a string.
                    deviceInfoViewModel.NewalertsNum = (String)Application.Current.FindResource("IDS_NO_ALERTS");
                    deviceInfoViewModel.alertInfoVisibility = false;
                }
                else
                {
                    string strFormat = string.Format((String)Application.Current.FindResource("IDS_NUM_ALERTS"), alertInfo);
                    deviceInfoViewModel.NewalertsNum = strFormat;
                    deviceInfoViewModel.alertInfoVisibility = true;
                }

                string swUpdateInfo = SwUpdates.SwUpdatesPlugin.SwUpdateNums.ToString();
                // Unlike alerts, software updates only change the text; no visibility property is
                // touched.
                if (swUpdateInfo == "0")
                    deviceInfoViewModel.SoftwareupNum = (String)Application.Current.FindResource("IDS_NO_SOFTWARE_UPDATES");
                else
                {
                    string strFormat = string.Format((String)Application.Current.FindResource("IDS_NUM_SOFTWARE_UPDATES"), swUpdateInfo);
                    deviceInfoViewModel.SoftwareupNum = strFormat;
                }        
            }//End if (TssorPcd.IDS_TITLE == "SOLVIMEX QuaneLio")
        }

        //Get ViewModel(DeviceInfoViewModel)
        public static DeviceInfoViewModel GetViewModel()
        {
            // Returns null until InitDevice has run.
            return deviceInfoViewModel;
        }
    }
}
