/*
 * Code-behind for the plugin's information page. The plugin constructor first merges a per-culture
 * string dictionary into the application resources. It then builds the page from XAML and records
 * it in the static instance that the view model reads its strings from. A drag handler keeps list
 * columns from being made narrower than MINWIDTH. The save button asks for a target file and
 * passes its path to a helper executable in the application directory, which writes the report
 * itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PluginLib;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Win32;
using System.IO;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Threading;
using libGalbeNexInfo.Helper;

namespace RenroVan
{
    /// <summary>
    /// BasicInformation.xaml 的交互逻辑
    /// </summary>
    public partial class BasicInformation : PluginPage
    {
        //------------------------------------
        //  PUBLIC DATA
        //------------------------------------
        public static BasicInformation instance;
		
		//------------------------------------
		//  CONST DATA
		//------------------------------------
        // Define listview min width
        private const Int32 MINWIDTH = 160;

        /// <summary>
        /// Parameterless constructor: it skips LoadLang and has no plugin, so resource lookups rely
        /// on whatever dictionaries the application already holds.
        /// </summary>
        public BasicInformation()
        {
            InitializeComponent();
            // Each constructed page overwrites the static instance, so the most recently built
            // page is the one BasicInfoViewModel uses for resource lookups.
            instance = this;
            // Registered with handledEventsToo set to true so Thumb_DragDelta still runs after the
            // column header's own thumb has marked the drag delta as handled.
            listView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
        }

        RenroVanPlugin m_pPCBasicInfo = null;

        public BasicInformation(Plugin piParent)
            : base(piParent)
        {
            // The language dictionary is merged before InitializeComponent and before
            // App_Short_Name is looked up, so both the page's XAML and the caption can find the
            // localized strings.
            LoadLang();
            InitializeComponent();
            instance = this;
            listView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
            // If no merged dictionary defines App_Short_Name, TryFindResource returns null and
            // ToString throws a NullReferenceException out of the constructor.
            piParent.Caption = TryFindResource("App_Short_Name").ToString();
            m_pPCBasicInfo = (RenroVanPlugin)piParent;
            m_sPageName = "PCBasic.Information";
        }

        private void LoadLang()
        {
            // Some cultures are mapped onto a sibling file; for example zh-HK becomes zh-TW, so
            // the file read is <app dir>\diagtool\Lang\zh-TW.xaml, while other cultures use their
            // own name unchanged.
            String useLanguage = CultureInfo.CurrentCulture.Name;
            if (useLanguage == "zh-HK")
                useLanguage = "zh-TW";
            if (useLanguage == "es-MX")
                useLanguage = "es-ES";
            if (useLanguage == "fr-CA")
                useLanguage = "fr-FR";

            // The lookup is anchored on the folder of the running executable, not on the current
            // working directory.
            string pathAppDirectory = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName;

            string pathLangXaml = pathAppDirectory + Path.DirectorySeparatorChar +
                                 "diagtool" + Path.DirectorySeparatorChar +
                                 "Lang" + Path.DirectorySeparatorChar +
                                 useLanguage.ToString() + ".xaml";
            try
            {
                ResourceDictionary langDictionary;
                using (FileStream langStream = new FileStream(pathLangXaml, FileMode.Open, FileAccess.Read))
                {
                    langDictionary = XamlReader.Load(langStream) as ResourceDictionary;
                }
                // XamlReader.Load returns the file's root object; if that root is not a
                // ResourceDictionary, the as cast yields null and the embedded default dictionary
                // is merged instead.
                if (langDictionary == null)
                {
                    langDictionary = Application.LoadComponent(new Uri("/RenroVan;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;
                    Application.Current.Resources.MergedDictionaries.Add(langDictionary);
                }
                else
                {
                    Application.Current.Resources.MergedDictionaries.Add(langDictionary);
                }
            }
            catch
            {
                // A missing or unreadable file, or invalid XAML, lands here and falls back to the
                // same embedded default dictionary, so a bad language file still leaves a string
                // set merged.
                ResourceDictionary langDictionary = Application.LoadComponent(new Uri("/RenroVan;component/Lang/DefaultLanuage.xaml", UriKind.Relative)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(langDictionary);
            }
        }


        // Keeps a resized column at least MINWIDTH wide
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (!(e.OriginalSource is Thumb))
                {
                    return;
                }
                Thumb dragThumb = e.OriginalSource as Thumb;
                if (dragThumb == null)
                {
                    return;
                }
                // The thumb that raises the drag sits inside a GridViewColumnHeader template;
                // thumbs with any other templated parent are ignored.
                GridViewColumnHeader dragHeader = dragThumb.TemplatedParent as GridViewColumnHeader;
                if (dragHeader == null)
                {
                    return;
                }
                // Example: dragging a column to an actual width of 120 resets its Width to 160,
                // while widths of 160 and above are left as dragged.
                if (dragHeader.Column.ActualWidth < MINWIDTH)
                {
                    dragHeader.Column.Width = MINWIDTH;
                }
                // Marking the event handled stops it from bubbling further up from the list view.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
       }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveSystemInformation();
        }

        private void SaveSystemInformation()
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = Application.Current.TryFindResource("Common_FlieType").ToString();
                saveFileDialog.FilterIndex = 0;
                // The suggested file name is the current local time as twelve digits: year, month,
                // day, hour and minute.
                saveFileDialog.FileName = DateTime.Now.ToString("yyyyMMddHHmm");
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.CreatePrompt = false;
                saveFileDialog.Title = Application.Current.TryFindResource("Common_SaveResult") == null ? string.Empty : Application.Current.TryFindResource("Common_SaveResult").ToString();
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
                    // Names without a .txt ending have every dot stripped before .txt is added, so
                    // report.log becomes reportlog.txt; the check is case-sensitive, so a.TXT
                    // becomes aTXT.txt.
                    if (!saveFileDialog.FileName.EndsWith(".txt"))
                    {
                        saveFileDialog.FileName = Path.Combine(Path.GetDirectoryName(saveFileDialog.FileName), Path.GetFileName(saveFileDialog.FileName).Replace(".", string.Empty) + ".txt");
                    }
                    string pathAppDirectory = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName;
                    // The chosen path is quoted so that spaces in it reach the helper as one
                    // argument; the page neither waits for the helper nor checks its result.
                    Process.Start(pathAppDirectory + Path.DirectorySeparatorChar + "GardavanGetSysInfo.exe", "\"" + saveFileDialog.FileName + "\"");
                }
                ); 
                // ShowDialog blocks until the dialog closes, and the FileOk handler above runs
                // only when the user confirms a file name.
                saveFileDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex);
            }
        }
    }
}
