/*
 * Runs an update check on a background worker as soon as the form is built and shows what it
 * reports: a report whose state is "%" moves the progress bar, and any other text is added as a
 * line to the message label. The updater is given both the worker and the form, so it can report
 * back through them.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Ultimate_TALMEVIO_Launcher
{
    public partial class ControlCenterLauncherForm : Form
    {

        public ControlCenterLauncherForm()
        {
            try
            {
                InitializeComponent();
                // This must be set before RunWorkerAsync, or every ReportProgress call throws
                // InvalidOperationException.
                backgroundWorkerUpdater.WorkerReportsProgress = true;
                backgroundWorkerUpdater.RunWorkerAsync(labelMessage);
            }
            catch (Exception ex)
            {
                labelMessage.Text += "Ouch ! : " + ex.Message;
            }
        }

        private void backgroundWorkerUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                backgroundWorkerUpdater.ReportProgress(10, "Checking online for latest version");
                ELDEVEX.Updater.CheckForUpdates(backgroundWorkerUpdater, this);
            }
            catch (Exception ex)
            {
                // Any failure in the check is shown in the label as text instead of stopping the
                // worker.
                backgroundWorkerUpdater.ReportProgress(10, "Ouch ! : " + ex.Message);
            }
        }

        private void backgroundWorkerUpdater_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                string text = (string)e.UserState;

                switch(text)
                {
                    // The percentage is read on a 0–1000 scale, so 500 fills half the bar. A value
                    // above 1000 throws, and the catch below reports it.
                    case "%" :

                        progressBarDL.Maximum = 1000;
                        progressBarDL.Value = e.ProgressPercentage;
                           
                       break;

                    default : 
                            labelMessage.Text += text + Environment.NewLine;
                    break;
                }
            }
            catch (Exception ex)
            {
                labelMessage.Text += "Ouch ! : " + ex.Message;
            }
        }
    }
}
