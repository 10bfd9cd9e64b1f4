using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SelriRen.Tests
{
    public class MainFormTests : TempAppData
    {
        [Fact]
        public void SettingsButtonShowsAndHidesTheSettingsPanel()
        {
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelriRen.Tests.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = AppData;
            using (var window = Process.Start(start))
            {
                string output = window.StandardOutput.ReadToEnd();
                window.WaitForExit();
                Assert.Contains("panelSettings: shown, hidden", output);
            }
        }

        // The window loads its art from Application.StartupPath, the folder of the program that was
        // started (under the test host, the SDK's), so the test opens it in this program of its own.
        [STAThread]
        internal static void Main()
        {
            using (var form = new MainForm())
            {
                form.Show();
                var settingsButton = (System.Windows.Forms.Button)form.Controls.Find("btnSettings", true)[0];
                Control panel = form.Controls.Find("panelSettings", true)[0];
                settingsButton.PerformClick();
                string first = panel.Visible ? "shown" : "hidden";
                settingsButton.PerformClick();
                Console.WriteLine($"panelSettings: {first}, {(panel.Visible ? "shown" : "hidden")}");
            }
        }
    }
}
