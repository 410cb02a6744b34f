/*
 * View model behind the information page. Its constructor empties the static Items list and starts
 * a background thread. That thread runs a helper executable, waits for it to exit and then queues
 * InitItemList on the UI dispatcher. InitItemList builds one row per ListItemName value from 0 to
 * 20, taking the label from the page's resources and the value from named entries under a
 * HKEY_CURRENT_USER key. The lazily created commands open a saved report, save a new one through
 * the same helper, or start Device Manager.
 */
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SyraTro.Base;
using libGalbeNexInfo.Helper;

namespace RenroVan.ViewModel
{
    public class BasicInfoViewModel : ModelBase
    {
       /// <summary>
       /// Static, so every view model and every refresh share one collection, and each new view
       /// model replaces it with an empty one.
       /// </summary>
       public static ObservableCollection<ItemModel> Items { get; set; }
       /// <summary>
       /// The doubled backslashes become literal "\\" pairs in the path, unlike the single
       /// separators used in RenroVanPlugin.
       /// </summary>
       const string REGISTRYPath = "SOFTWARE\\\\Solvimex\\\\SystemInformation";
       /// <summary>
       /// Shared between ToGetResultFromRegistry, which opens and nulls it on each call, and
       /// ToReadRegistry, which closes it if it is still open.
       /// </summary>
       static RegistryKey registryKey;

        public RelayCommand ViewSaveCommand
        {
            get
            {
                // Each command is created on first access and reused afterwards, so bindings see
                // the same instance.
                if (_viewSaveCommand == null)
                {
                    _viewSaveCommand = new RelayCommand(p => ViewSave());
                }

                return _viewSaveCommand;
            }
        }

        public RelayCommand SaveResultCommand
        {
            get
            {
                if (_saveResultCommand == null)
                {
                    _saveResultCommand = new RelayCommand(p => SaveResult());
                }

                return _saveResultCommand;
            }
        }

        public RelayCommand DeviceCommand
        {
            get
            {
                if (_deviceCommand == null)
                {
                    _deviceCommand = new RelayCommand(p => OpenDeviceManager());
                }

                return _deviceCommand;
            }
        }

        public RelayCommand AboutCommand
        {
            get 
            {
                if (_aboutCommand == null)
                {
                    _aboutCommand = new RelayCommand((param) =>
                    {
                    });
                }
                return _aboutCommand;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BasicInfoViewModel()
        {
            try
            {
                Items = new ObservableCollection<ItemModel>();
                // The helper run and the registry read happen off the UI thread, so construction
                // returns at once with an empty list that fills when the helper finishes.
                new Thread(new ThreadStart(ToStartExe)).Start();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        private void ToReadRegistry()
        {
            try
            {
                // BeginInvoke queues InitItemList on the UI thread and returns at once, so Items
                // and the page's resources are touched only from the dispatcher thread, and the
                // finally block runs without waiting for it.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => 
                {
                    InitItemList();
                }));
               
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            finally
            {
                if (registryKey != null)
                {
                    registryKey.Flush();
                    registryKey.Close();
                }
            }
        }

        private void ViewSave()
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
                // The filter text comes from the page's resources; if Common_FlieType is missing,
                // ToString on null throws and the catch only logs it.
                openFile.Filter = BasicInformation.instance.TryFindResource("Common_FlieType").ToString();
                // FilterIndex is one-based, so 1 selects the first filter.
                openFile.FilterIndex = 1;
                openFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                openFile.Multiselect = false;
                openFile.RestoreDirectory = false;
                openFile.CheckFileExists = true;
                openFile.CheckPathExists = true;
                openFile.FileOk += new System.ComponentModel.CancelEventHandler(
                (object sender, CancelEventArgs e) =>
                {
                    if (e.Cancel)
                    {
                        return;
                    }
                    // Process.Start with a file path opens the file in the application associated
                    // with its type.
                    Process.Start(openFile.FileName);
                }
                );
                openFile.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        private void OpenDeviceManager()
        {
            Process process = new Process();
            // cmd.exe runs hidden with all three streams redirected, and Device Manager is started
            // by writing its console name to standard input rather than by passing it as an
            // argument.
            ProcessStartInfo psi = new ProcessStartInfo() 
            {FileName = "cmd.exe",UseShellExecute= false,CreateNoWindow = true,RedirectStandardError = true,RedirectStandardInput = true,RedirectStandardOutput = true };
            process.StartInfo = psi;
            process.EnableRaisingEvents = true;
            // With EnableRaisingEvents set, Exited fires when cmd ends after the exit command, and
            // the handler disposes the process object.
            process.Exited += (sender, e) => process.Dispose();
            process.Start();
            // Output and error are read asynchronously so that cmd does not block on full pipes;
            // nothing is done with the text.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.StandardInput.WriteLine("devmgmt.msc");
            process.StandardInput.WriteLine("exit");
        }

        private void SaveResult()
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = BasicInformation.instance.TryFindResource("Common_FlieType").ToString();
                saveFileDialog.FilterIndex = 0;
                saveFileDialog.FileName = DateTime.Now.ToString("yyyyMMddHHmm");
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.CreatePrompt = false;

                saveFileDialog.Title = BasicInformation.instance.TryFindResource("Common_SaveResult") == null ? string.Empty : BasicInformation.instance.TryFindResource("Common_SaveResult").ToString();
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDialog.CheckFileExists = false;
                saveFileDialog.CheckPathExists = false;
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(
                (object sender, CancelEventArgs e) =>
                {
                    if (e.Cancel)
                    {
                        return;
                    }
                    // This is the same renaming as the page's save button: a name such as notes.md
                    // becomes notesmd.txt before the helper is started.
                    if (!saveFileDialog.FileName.EndsWith(".txt"))
                    {
                        saveFileDialog.FileName = Path.Combine(Path.GetDirectoryName(saveFileDialog.FileName), Path.GetFileName(saveFileDialog.FileName).Replace(".", string.Empty) + ".txt");
                    }
                    string pathAppDirectory = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName;
                    // The helper is not waited on, so SaveResult returns without knowing whether
                    // the report was written.
                    Process.Start(pathAppDirectory + Path.DirectorySeparatorChar + "GardavanGetSysInfo.exe", "\"" + saveFileDialog.FileName + "\"");
                }
                );
                saveFileDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        private void ToStartExe()
        {
            // Environment.TickCount counts milliseconds, so the logged cost covers the helper run
            // plus queuing the list refresh.
            int start = Environment.TickCount;
            try
            {
                string pathAppDirectory = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName + "\\" + "GardavanGetSysInfo.exe";
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(pathAppDirectory);
                // Blocks this background thread until the helper exits, and only then is the
                // registry read.
                process.WaitForExit();
                ToReadRegistry();
                LogHelper.Write(string.Format("Read Registry cost time:{0}",(Environment.TickCount - start)));
            }
            catch (Exception ex)
            {
                // If the helper cannot be started, the error is logged and this thread never fills
                // the list.
                LogHelper.WriteException(ex);
            }
        }

        public void InitItemList()
        {
            // Clearing first lets a refresh from RenroVanPlugin rebuild the list instead of
            // appending to it.
            Items.Clear();
            try
            {
                // The bound 20 is inclusive, so 21 enum values are cast in turn.
                for (int i = 0; i <= 20; i++)
                {
                    ItemModel model = new ItemModel();
                    // If a label resource is missing, TryFindResource returns null and ToString
                    // throws, so the loop stops and keeps the rows added so far.
                    model.ItemName = BasicInformation.instance.TryFindResource("ListItemName_" + ((ListItemName)i).ToString()).ToString();
                    model.Result = ToGetResultFromRegistry((ListItemName)i);
                    // Rows whose label matches one already added are skipped, so two enum values
                    // that share a label produce one row.
                    if (!Items.ToList().Exists(p => p.ItemName == model.ItemName))
                    {
                        Items.Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }

        private void ToDeleteToRegistry()
        {
            // Opened writable because every value under the key is deleted, while the key itself
            // stays.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRYPath, true);
            try
            {
                //ValueNames
                string[] subkeyNames;
                subkeyNames = key.GetValueNames();
                for (int i = 0; i < subkeyNames.Count(); i++)
                {
                    // throwOnMissingValue is false, so a value that is already gone is skipped
                    // without an error.
                    key.DeleteValue(subkeyNames[i], false);
                }
                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
                return;
            }
            finally
            {
                key.Flush();
                key.Close();
            }
        }

        private string ToGetResultFromRegistry(ListItemName itemType)
        {
            string result = string.Empty;
            try
            {
                // This opens the shared static key on every call and closes it again when done;
                // if the key is missing, the catch returns an empty string.
                registryKey = Registry.CurrentUser.OpenSubKey(REGISTRYPath, RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
                if(registryKey.ValueCount == 0)
                {
                    return string.Empty;
                }
                object resKey = registryKey.GetValue(itemType.ToString());
                result = resKey == null ? string.Empty : resKey.ToString();
                if (string.IsNullOrWhiteSpace(result))
                {
                    // When the plain value is blank, numbered values are read in order from 0 and
                    // joined with carriage returns, stopping at the first blank or missing one;
                    // for example, IDE0 = "a,b" and IDE1 = "c" give "a\rb\rc".
                    for (int i = 0; i < int.MaxValue; i++)
                    {
                        // Adding an enum to a string uses the enum's name, so the value names take
                        // forms such as IDE0 and IDE1.
                        resKey = registryKey.GetValue(itemType + i.ToString());
                        string item = resKey == null ? string.Empty : resKey.ToString();
                        if (string.IsNullOrWhiteSpace(item))
                        {
                            break;
                        }
                        if (itemType == ListItemName.IDE)
                        {
                            // Only for IDE are commas also turned into line breaks, so one stored
                            // value can hold several entries.
                            item = item.Replace(",", "\r");
                        }
                        result = result + item + "\r";
                    }
                    // Removes the trailing carriage return left by the last appended item.
                    result = result.TrimEnd("\r".ToCharArray());
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
            finally
            {
                if (registryKey != null)
                {
                    // Closing and nulling the shared key here means ToReadRegistry's cleanup finds
                    // nothing to close when the read finished normally.
                    registryKey.Close();
                    registryKey = null;
                }
            }
            return result;
        }

        private RelayCommand _viewSaveCommand;
        private RelayCommand _saveResultCommand;
        private RelayCommand _deviceCommand;
        private RelayCommand _aboutCommand;
    }
}
