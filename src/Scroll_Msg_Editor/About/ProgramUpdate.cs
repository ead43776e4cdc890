/*
 * Checks whether a network-deployed build is out of date and, if so, installs the newer one.
 * CheckForUpdateAvailable downloads the deployment manifest and compares its first
 * assemblyIdentity version with the running deployment version. On a newer version,
 * manual_update_download starts an asynchronous download of a zip into a fresh temp folder.
 * Client_DownloadFileCompleted then extracts it, starts setup.exe with /SILENT and raises
 * CloseRequest. check_update_now reports every outcome in a message box, while
 * CheckUpdateNowSilent shows only check errors. Download progress is passed on through
 * ProgressChanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

using Scroll_Msg_Editor;

using System.ComponentModel;
using System.Windows;
using System.Xml;
using System.Deployment.Application;

namespace Scroll_Msg_Editor.About
{
    internal class ProgramUpdate
    {
        /// <summary>
        /// Zip archive that must contain setup.exe at its root, since that exact path is started
        /// after extraction.
        /// </summary>
        private string update_url = "https://update.example/matrixeditor-install/matrixeditor-install.zip";
        private string update_chkurl = "https://update.example/matrixeditor-update/MatrixEditor.application";

        public event EventHandler CloseRequest;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Set by manual_update_download before the download starts and read by the completion
        /// handler; a second download started before the first finishes overwrites both.
        /// </summary>
        private string update_temp_file;
        private string update_temp_dir;

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                try
                {
                    // The folder is freshly created and holds only update.zip, so extracted files
                    // do not collide with existing ones.
                    System.IO.Compression.ZipFile.ExtractToDirectory(update_temp_file, update_temp_dir);

                    // The installer is launched before CloseRequest is raised, so it is already
                    // running when the host reacts by closing.
                    Process.Start(Path.Combine(update_temp_dir, "setup.exe"), "/SILENT");
                    CloseRequest?.Invoke(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    // Extraction or launch failures are written to this file; WriteAllText
                    // replaces any earlier content, and the inner message is appended after it.
                    string UpdaterErrorFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALLATRO", "MCSCONFIG", "updater_error.txt");

                    MessageBox.Show("Update Failed: " + ex.Message);

                    File.WriteAllText(UpdaterErrorFile, (DateTime.Now.ToString() + "\n\r" + ex.Message));
                    if (ex.InnerException != null)
                        File.AppendAllText(UpdaterErrorFile, (DateTime.Now.ToString() + "\n\r" + ex.InnerException.Message));
                }
            }
            else
            {
                // Download failures are shown only in a message box and are not written to the
                // error file.
                if (e.Error.InnerException != null)
                {
                    MessageBox.Show("Download Error: " + e.Error.Message + "\r\r" + e.Error.InnerException.Message);
                }
                else
                {
                    MessageBox.Show("Download Error: " + e.Error.Message);
                }
            }
        }

        /// <summary>
        /// Passes on the WebClient as sender; DownloadProgressChangedEventArgs derives from
        /// ProgressChangedEventArgs, so no conversion is needed.
        /// </summary>
        private void Client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(sender, e);
        }

        private string GetTempDirectory()
        {
            // A random file name is used as a directory name, so each call gets a new empty folder
            // under the temp path.
            string x = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(x);
            return x;
        }

        private void manual_update_download()
        {
            WebClient client = new WebClient();

            update_temp_dir = GetTempDirectory();
            update_temp_file = System.IO.Path.Combine(update_temp_dir, "update.zip");
            
            Uri furi = new Uri(update_url);
            
            client.DownloadProgressChanged += Client_DownloadProgressChanged;
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(Client_DownloadFileCompleted);

            try
            {
                // Returns at once; only failures to start land in this catch, while later errors
                // arrive through e.Error in the completion handler.
                client.DownloadFileAsync(furi, update_temp_file);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                if (ex.InnerException != null)
                    MessageBox.Show(ex.InnerException.Message);
            }
        }

        private bool CheckForUpdateAvailable()
        {
            Uri Location = new Uri(update_chkurl);
            WebClient client = new WebClient { Encoding = Encoding.UTF8 };

            string xmlstring = client.DownloadString(Location);

            //whoa! string contains non-known characters randomly a the back of the first line.  So I need to find first '<'
            int xpos = xmlstring.IndexOfAny(new char[] { '<' });
            // If no '<' is present, IndexOfAny returns -1 and Substring throws, which the callers
            // catch as a check error.
            xmlstring = xmlstring.Substring(xpos);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlstring);

            XmlNodeList lst = doc.GetElementsByTagName("assemblyIdentity");

            if (lst != null)
            {
                if (lst.Count > 0)
                {
                    string matrixversiontxt = lst[0].Attributes["version"].Value;
                    Version matrixversion = new Version(matrixversiontxt);
                    // CurrentDeployment is only valid for network-deployed applications, which
                    // both callers check before calling here.
                    Version instversion = ApplicationDeployment.CurrentDeployment.CurrentVersion;

                    if (matrixversion > instversion)
                        return true;
                    else
                        return false;
                }
                else
                    throw new XmlException("Could not read the xml manifest file, which is required to check if an update is available.");
            }
            else
                throw new XmlException("Could not read the xml manifest file, which is required to check if an update is available.");
        }

        public void check_update_now()
        {
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                bool update = false;

                try
                {
                    update = CheckForUpdateAvailable();
                }
                catch(Exception ex)
                {
                    MessageBox.Show("Error Checking Update: " + ex.Message);
                    // Returning here prevents a download after a failed check.
                    return;
                }

                if(update)
                {
                    manual_update_download();
                }
                else
                {
                    MessageBox.Show("No new updates are available.");
                }
            }
            else
            {
                MessageBox.Show("Warning: This application is NOT Network Deployed");
            }
        }


        /// <summary>
        /// Same flow as check_update_now, but it shows nothing when no update exists or the
        /// application is not network deployed.
        /// </summary>
        public void CheckUpdateNowSilent()
        {
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                bool update = false;

                try
                {
                    update = CheckForUpdateAvailable();
                }
                catch (Exception ex)
                {
                    // After an error, update stays false, so execution falls through without
                    // downloading.
                    MessageBox.Show("Error Checking Update: " + ex.Message);
                }

                if (update)
                {
                    manual_update_download();
                }
            }
        }

    }
}
