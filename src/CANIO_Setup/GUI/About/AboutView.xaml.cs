/*
 * A small modal About window and its view model. The view model builds three read-only texts: a
 * version banner, one line per firmware upgrade file, and the newest three version-history
 * entries. Its OK command raises CloseRequest. The window subscribes to that event when its
 * DataContext is set, so the DataContext must be an AboutViewModel; any other object makes the
 * as-cast yield null.
 */
using System.Windows;
using Tools;
using System.Reflection;

using Scroll_Msg_Editor;

namespace CANIO_Setup.GUI.About
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
            // Runs on every DataContext change, so each view model assigned in turn gets its own
            // subscription.
            this.DataContextChanged += (sender, e) => 
            {
                var Datacntx = this.DataContext as AboutViewModel;
                Datacntx.CloseRequest += CloseHandler;
            };
        }

        private void CloseHandler(object sender, System.EventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true and is valid only when the window
            // was opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }
    }

    internal class AboutViewModel
    {
        public string Version
        {
            get
            {
                return "BRANELOR Matrix Editor\n" +
                        "Version: " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public string AvailableFirmwares
        {
            get
            {
                string ret = "";

                // Each entry adds one line: the product description, a tab, then the source
                // description plus ".ehex", or "None" when load_si returns null, e.g. "Controller:
                // \tRelease.ehex\n".
                foreach(Scroll_Msg_Editor.GALLATRO_Devices.FirmwareData fdata in Scroll_Msg_Editor.GALLATRO_Devices.FirmwareDatas.FirmwareUpgrades)
                {
                    ret += new sysinfo().get_prod((sysinfo.prod)fdata.Firmware.ProductCode.Value).Description + ": \t";

                    eHex.SourceInfo si = eHex.load_si(fdata.FileName);
                    if(si!=null)
                    {
                        ret += si.Description + ".ehex";
                    }
                    else
                    {
                        ret += "None";
                    }

                    ret += "\n";

                }

                return ret;
            }
        }

        public string Information
        {
            get
            {
                string ret = "";

                AssemblyVersionInformation[] infos = AssemblyVersionHistory.VersionHistory;

                // Walks the history from its last element backwards, stopping after three entries.
                // With five entries this reads indices 4, 3 and 2; with none it returns an empty
                // string.
                for(int i=infos.Length-1, count=0; i>=0 && count<3; i--, count++)
                {
                    AssemblyVersionInformation inf = infos[i];
                    ret += inf.GetVersionString() + "\t";
                    ret += inf.Stamp.ToShortDateString() + "\t";
                    ret += "(" + inf.User + ")";
                    foreach(string detail in inf.Details)
                    {
                        ret += "\n \t o " + detail;
                    }
                    ret += "\n\n";
                }

                return ret;
            }
        }

        public System.Windows.Input.ICommand OKCMD { get; set; }

        public event System.EventHandler CloseRequest;

        public AboutViewModel()
        {
            // The can-execute delegate always returns true, so OK is always enabled.
            OKCMD = new ExecuteCommand(OKCMDHandler, (e) => { return true; });
        }

        private void OKCMDHandler(object obj)
        {
            CloseRequest?.Invoke(this, new System.EventArgs());
        }

    }

}
