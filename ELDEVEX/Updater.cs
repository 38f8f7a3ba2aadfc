/*
 * Keeps a local copy of the control-center executable current and launches it. CheckForUpdates
 * reads the newest version number and byte size from an online XML file. It sets fullPath to a
 * version-numbered folder under the user app-data path. If a file of that exact size is already
 * there, it waits three seconds and starts it. Otherwise it streams the download into that path,
 * and the RunWorkerCompleted handler starts it later; every helper reports status only through the
 * shared worker field.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Xml;

namespace ELDEVEX
{
    public static class Updater
    {
        /// <summary>
        /// The using block disposes this Process object right after Start, which does not end the
        /// started program.
        /// </summary>
        private static Process exeProcess;
        private static BackgroundWorker backgroundWorkerUpdater;
        private static Form form;
        /// <summary>
        /// CheckForUpdates must assign this before IsLastVersionDownloaded, DownloadAsync or the
        /// completion handler read it.
        /// </summary>
        static string fullPath = "";
        /// <summary>
        /// The URL-encoded name is used only in the download URI, while the saved file uses
        /// underscores instead of spaces.
        /// </summary>
        static string webFileName = "Ultimate%20TALMEVIO%20Control%20Center.exe";
        static string diskFileName = "Ultimate_TALMEVIO_Control_Center.exe";

        public static void CheckForUpdates(BackgroundWorker b, Form f)
        {

            try
            {

                form = f;

                // Each call adds another RunWorkerCompleted subscription, so calling
                // CheckForUpdates twice on the same worker runs the completion handler twice.
                SetupBackgroundThread(b);

                backgroundWorkerUpdater.ReportProgress(20, "Checking for latest version...");

                int lastVersion, lastSize;

                GetLastVersionNumberOnline(out lastVersion, out lastSize);

                fullPath = Path.Combine(GetDirectoryELDEVEX(lastVersion), diskFileName);

                // A missing folder, a missing file or a size mismatch each lead to a fresh
                // download; any exception, including a failed XML fetch or parse, ends in the
                // catch below, which only reports the message.
                if (!CheckIfVersionAvailable(lastVersion, lastSize))
                {


                    DownloadLastVersion(lastVersion);

                }
                else {

                    System.Threading.Thread.Sleep(3000);

                    // If the file exists, StartControlCenter exits this process, so nothing after
                    // it runs.
                    StartControlCenter(fullPath);
                }
            }
            catch (Exception ex)
            {
                backgroundWorkerUpdater.ReportProgress(20, "Err, " + ex.Message);
            }
        }

        private static void SetupBackgroundThread(BackgroundWorker b)
        {
            backgroundWorkerUpdater = b;
            backgroundWorkerUpdater.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerUpdater_RunWorkerCompleted);
        }

        private static void DownloadLastVersion(int lastVersion)
        {

            backgroundWorkerUpdater.ReportProgress(20, "Downloading latest version...");

            // For example, version 42 resolves to updates/42/ followed by the encoded executable
            // name.
            Uri downFile = new Uri("http://updates.example/updates/" + lastVersion.ToString() + "/" + webFileName);

            if (!Directory.Exists(GetDirectoryELDEVEX(lastVersion)))
            {
                backgroundWorkerUpdater.ReportProgress(30, "Create directory " + GetDirectoryELDEVEX(lastVersion));

                Directory.CreateDirectory(GetDirectoryELDEVEX(lastVersion));
            }

            DownloadAsync(backgroundWorkerUpdater, downFile);
        }

        private static bool CheckIfVersionAvailable(int lastVersion, int size)
        {
            backgroundWorkerUpdater.ReportProgress(20, "Latest version is " + lastVersion.ToString());

            return IsLastVersionDownloaded(lastVersion, size);
        }

        private static void StartControlCenter(string fullPath)
        {
            // If the file is absent, for instance because a failed download deleted it, nothing is
            // started and this process keeps running.
            if (File.Exists(fullPath))
            {
                ProcessStartInfo procStartInfo = new ProcessStartInfo();
                procStartInfo.CreateNoWindow = false;
                procStartInfo.UseShellExecute = false;
                procStartInfo.FileName = fullPath;

                using (exeProcess = new Process())
                {

                    exeProcess.StartInfo = procStartInfo;
                    exeProcess.StartInfo.RedirectStandardError = false;
                    exeProcess.StartInfo.RedirectStandardOutput = false;
                    exeProcess.Start();

                }

                System.Environment.Exit(0);

            }
            else
            {
            }
        }

        private static void GetLastVersionNumberOnline(out int number, out int size)
        {
            string xml_string = new WebClient().DownloadString("http://updates.example/updates/eldevex_data.xml");
            XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.LoadXml(xml_string);

            XmlNode root = xmlDocument.DocumentElement;

            XmlNamespaceManager ns_manager = new XmlNamespaceManager(xmlDocument.NameTable);
            ns_manager.AddNamespace("bk", "urn:eldevex_version-schema");

            XmlNode latest_node = root.SelectSingleNode("/versions/latest", ns_manager);

            // Int32.Parse is used on both attributes, so a missing element or attribute, or a
            // non-numeric value, throws to the caller's catch.
            string last_number = latest_node.Attributes["number"].InnerText;
            string last_size = latest_node.Attributes["size"].InnerText;           

            number = Int32.Parse(last_number);
            size = Int32.Parse(last_size);

        }

        private static void DownloadAsync(BackgroundWorker backgroundWorkerUpdater, Uri url)
        {
            try
            {
                backgroundWorkerUpdater.ReportProgress(30, "Downloading file " + fullPath + System.Environment.NewLine + " from " + url.AbsoluteUri);

                if (File.Exists(fullPath)) File.Delete(fullPath);

                // This first request only reads Content-Length, which sizes the read buffer and
                // the completeness check below.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                response.Close();
                Int64 iSize = response.ContentLength;

                Int64 iRunningByteTotal = 0;

                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    using (System.IO.Stream streamRemote = client.OpenRead(url))
                    {
                        using (Stream streamLocal = new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            int iByteSize = 0;
                            // The buffer is as large as the whole file, so a single Read may fill
                            // it.
                            byte[] byteBuffer = new byte[iSize];
                            while ((iByteSize = streamRemote.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
                            {
                                streamLocal.Write(byteBuffer, 0, iByteSize);
                                iRunningByteTotal += iByteSize;

                                // Progress is the running total over the full size, scaled by 1000
                                // into thousandths: 250 of 1000 bytes gives 0.25 and reports 250,
                                // with "%" as the state object.
                                double dProgressPercentage = (double)iRunningByteTotal / byteBuffer.Length;
                                int iProgressPercentage = (int)(dProgressPercentage * 1000);

                                backgroundWorkerUpdater.ReportProgress(iProgressPercentage, "%");
                            }

                            // Reading stops when the remote stream returns 0; fewer bytes than
                            // announced means the transfer ended early, and the catch turns that
                            // into a message.
                            if (iRunningByteTotal < iSize) throw new IOException("Connection closed after " + iRunningByteTotal + " of " + iSize + " bytes");

                            streamLocal.Close();
                        }

                        streamRemote.Close();
                    }

                }

            }
            catch (Exception ex)
            {
                backgroundWorkerUpdater.ReportProgress(10, "Ouch, what happened here ? " + ex.Message);

                // Removing the partial file keeps the size check and the launch from using it.
                if (File.Exists(fullPath)) File.Delete(fullPath);
            }

        }

        /// <summary>
        /// Starts the separate updater executable by bare file name and returns without waiting for
        /// it.
        /// </summary>
        public static void StartUpdaterProcess()
        {
            ProcessStartInfo procStartInfo = new ProcessStartInfo();
            procStartInfo.CreateNoWindow = false;
            procStartInfo.UseShellExecute = false;
            procStartInfo.FileName = "ELDEVEX_config_updater.exe";

            using (exeProcess = new Process())
            {

                exeProcess.StartInfo = procStartInfo;
                exeProcess.StartInfo.RedirectStandardError = false;
                exeProcess.StartInfo.RedirectStandardOutput = false;
                exeProcess.Start();

            }
        }

        public static string IdentifyFirmware(string md5)
        {
            string fw = "";

            // Upper-casing lets a lowercase hex digest match the table; any digest not listed
            // yields "unknown".
            switch (md5.ToUpper())
            {
                case "DD1EE3F21D909BF6B789C579CA63F8A7": fw = "openlrsng 3.8.3"; break;

                case "54F26D6FF70B88E5537A5291D88779D4": fw = "ELDEVEX 2.0"; break;

                case "A4127C43A40A9D2B6A11C374C67BECC5": fw = "ELDEVEX 2.0"; break;

                case "305A3389700F9ECFF4EF865C60AEBF93": fw = "ELDEVEX 2.0"; break;

                case "D00A434FC4ACDF05CEA81D224AA4FA2C": fw = "ELDEVEX 2.0"; break;

                case "D10C508F540FA180A31419A2CDC1B731": fw = "ELDEVEX 2.0 FOR DTF"; break;

                case "21E5E29FBF301B49F9257E4558F110A4": fw = "ELDEVEX 2.0 FOR ORX"; break;

                default: fw = "unknown"; break;

            }

            return fw;
    }

        /// <summary>
        /// Forces the label to repaint at once and pumps pending window messages, so the change
        /// shows while the UI thread is busy.
        /// </summary>
        private static void SetStatus(Label t)
        {
            t.Invalidate();
            t.Update();
            t.Refresh();
            Application.DoEvents();
        }

        /// <summary>
        /// This reads fullPath, so CheckForUpdates must set it first. It returns true only when the
        /// folder and file exist and the file length equals the listed size; a listed 1048576
        /// against a 1000000-byte file returns false.
        /// </summary>
        private static bool IsLastVersionDownloaded(int number, int size)
        {
            if (Directory.Exists(GetDirectoryELDEVEX(number)) &&
                File.Exists(fullPath))
            {

                if (File.Exists(fullPath))
                {

                    FileInfo f = new FileInfo(fullPath);

                    if (f.Length != size)
                    {

                        backgroundWorkerUpdater.ReportProgress(50, GetDirectoryELDEVEX(number) + " is not correctly downloaded.");

                        return false;

                    }

                }

                backgroundWorkerUpdater.ReportProgress(50, "Found file " + GetDirectoryELDEVEX(number));

                return true;
            }
            else
            {
                backgroundWorkerUpdater.ReportProgress(50, GetDirectoryELDEVEX(number) + " not found.");

                return false;
            }
        }

        private static string GetDirectoryELDEVEX(int number)
        {
            // For example, version 42 maps to a folder named 42 directly under
            // Application.UserAppDataPath.
            return Path.Combine(Application.UserAppDataPath, number.ToString());
        }

        private static void backgroundWorkerUpdater_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs whenever the worker finishes, and launches the executable only if it now
            // exists.
            StartControlCenter(fullPath);

        }
        
    }
}
