using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Ultimate_TALMEVIO_Launcher;
using Xunit;

namespace UltimateTALMEVIO.Tests
{
    public class LauncherTests
    {
        static void Pump(Func<bool> done, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void WithTheUpdateServerUnreachableTheWindowEndsOnTheError()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ReplacementServer.FreePort());
            string[] lines = null;
            Thread ui = new Thread(() =>
            {
                using (ControlCenterLauncherForm form = new ControlCenterLauncherForm())
                {
                    form.Show();
                    Control label = form.Controls.Find("labelMessage", true)[0];
                    Pump(() => label.Text.Contains("Err, "), 30000);
                    Pump(() => false, 500); // anything that the window would show after the error
                    lines = label.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();

            Assert.Equal(new[] { "Checking online for latest version", "Checking for latest version..." }, lines.Take(2));
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Err, ", lines[2]);
        }
    }
}
