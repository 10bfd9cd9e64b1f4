using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SelriRen.Tests
{
    /// <summary>Opens the window once in a child program that uses it as a user does, and keeps what that printed.</summary>
    public sealed class WindowRun : TempAppData
    {
        public readonly string Output;

        public WindowRun()
        {
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelriRen.Tests.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = AppData;
            using (var window = Process.Start(start))
            {
                var errors = window.StandardError.ReadToEndAsync();
                // An unanswered message box would keep the child open for good.
                if (!window.WaitForExit(120000)) window.Kill();
                Output = window.StandardOutput.ReadToEnd() + errors.Result;
            }
        }
    }

    public class MainFormTests : IClassFixture<WindowRun>
    {
        private readonly string _output;

        public MainFormTests(WindowRun run)
        {
            _output = run.Output;
        }

        [Fact]
        public void SettingsButtonShowsAndHidesTheSettingsPanel()
        {
            Assert.Contains("panelSettings: shown, hidden", _output);
        }

        [Fact]
        public void NicknameBoxClearsAndRestoresThePlaceholderAndKeepsTheTypedName()
        {
            Assert.Contains("txtMainUsername: focused '', left 'Player', typed 'Steve', OfflineUsername Steve", _output);
            Assert.Contains("txtMainUsername: typed 'Alex' after the settings failed to load", _output);
        }

        [Fact]
        public void RamSliderShowsGigabytesAndSetsMaxMemory()
        {
            Assert.Contains("trackBarRAM: 5 GB, MaxMemory 5120", _output);
        }

        [Fact]
        public void DeleteClientRemovesTheGameFolderOnlyWhenConfirmed()
        {
            Assert.Contains("btnDeleteClient: No keeps the folder, Yes removes it", _output);
        }

        [Fact]
        public void BackgroundChangesToTheNextPictureAfterItsTimer()
        {
            Assert.Contains("pictureBoxBackground: bg1, then bg2", _output);
        }

        [Fact]
        public void MinimizeButtonMinimizesTheWindow()
        {
            Assert.Contains("btnMinimize: Minimized", _output);
        }

        // The window loads its art from Application.StartupPath, the folder of the program that was
        // started (under the test host, the SDK's), so the test opens it in this program of its own.
        // Keys go to the active window, which needs a window manager on the display.
        [STAThread]
        internal static void Main()
        {
            using (var form = new MainForm())
            {
                form.Show();
                Control Find(string name) => form.Controls.Find(name, true)[0];
                void Click(string name) => ((System.Windows.Forms.Button)Find(name)).PerformClick();
                Control status = Find("lblStatus"), panel = Find("panelSettings"), nickname = Find("txtMainUsername"), slider = Find("trackBarRAM");
                var picture = (PictureBox)Find("pictureBoxBackground");
                Pump(() => status.Text == "Готово" && Form.ActiveForm == form, 30000);
                var settings = (LauncherSettings)typeof(MainForm).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

                Click("btnSettings");
                string shown = panel.Visible ? "shown" : "hidden";

                nickname.Focus();
                string focused = nickname.Text;
                slider.Focus();
                string left = nickname.Text;
                nickname.Focus();
                SendKeys.SendWait("Steve");
                slider.Focus();
                Console.WriteLine($"txtMainUsername: focused '{focused}', left '{left}', typed '{nickname.Text}', OfflineUsername {settings.OfflineUsername}");

                SendKeys.SendWait("{RIGHT}");
                Console.WriteLine($"trackBarRAM: {Find("lblRAMValue").Text}, MaxMemory {settings.MaxMemory}");

                Directory.CreateDirectory(settings.MinecraftPath);
                Answer("n");
                Click("btnDeleteClient");
                string afterNo = Directory.Exists(settings.MinecraftPath) ? "keeps" : "removes";
                Answer("y", "{ENTER}");
                Click("btnDeleteClient");
                Console.WriteLine($"btnDeleteClient: No {afterNo} the folder, Yes {(Directory.Exists(settings.MinecraftPath) ? "keeps" : "removes")} it");

                Click("btnSettings");
                Console.WriteLine($"panelSettings: {shown}, {(panel.Visible ? "shown" : "hidden")}");

                Color Corner(Image image) => ((Bitmap)image).GetPixel(0, 0);
                var art = new[] { "bg1", "bg2", "bg3" }.ToDictionary(name => name, name => Corner(Image.FromFile(Path.Combine(Application.StartupPath, "Resources", name + ".jpg"))));
                string Showing() => art.FirstOrDefault(pair => pair.Value == Corner(picture.Image)).Key ?? "a blend";
                string first = Showing();
                Pump(() => Showing() == "bg2", 30000);
                Console.WriteLine($"pictureBoxBackground: {first}, then {Showing()}");

                Click("btnMinimize");
                Pump(() => form.WindowState == FormWindowState.Minimized, 5000);
                Console.WriteLine($"btnMinimize: {form.WindowState}");
            }

            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelriRen", "settings.json"), "{");
            Answer("{ENTER}");
            using (var form = new MainForm())
            {
                form.Show();
                Control nickname = form.Controls.Find("txtMainUsername", true)[0];
                Pump(() => form.Controls.Find("lblStatus", true)[0].Text == "Ошибка при загрузке настроек" && Form.ActiveForm == form, 30000);
                nickname.Focus();
                SendKeys.SendWait("Alex");
                Console.WriteLine($"txtMainUsername: typed '{nickname.Text}' after the settings failed to load");
            }
        }

        private static void Pump(Func<bool> done, int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        // Presses the keys one by one, from a timer started before the click, so they answer the message boxes it opens:
        // each once a new box, not the launcher or the box just answered, is the active window, as a key sent sooner goes astray.
        private static void Answer(params string[] keys)
        {
            var queue = new System.Collections.Generic.Queue<string>(keys);
            var timer = new Timer { Interval = 300 };
            Form answered = null;
            timer.Tick += (sender, e) =>
            {
                if (Form.ActiveForm == null || Form.ActiveForm is MainForm || Form.ActiveForm == answered) return;
                answered = Form.ActiveForm;
                SendKeys.Send(queue.Dequeue());
                if (queue.Count == 0) timer.Dispose();
            };
            timer.Start();
        }
    }
}
