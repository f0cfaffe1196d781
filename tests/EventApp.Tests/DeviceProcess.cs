using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace EventApp.Tests
{
    // The device (stubs/Device) run as Android runs an app: a process of its own with the data folder it keeps
    // between starts, against the test run's server; a test reads its screens and types its commands as a user does.
    sealed class DeviceProcess : IDisposable
    {
        static readonly object templateLock = new object();
        static string menuTemplate;
        readonly Process process;

        // launcher: the launcher build of the app ("RenleDex Go"), which the test project builds into launcher/
        public DeviceProcess(string dataFolder = null, bool launcher = false)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, launcher ? "launcher" : "", "Device.dll"));
            info.ArgumentList.Add("--server");
            info.ArgumentList.Add(TestServer.Server.Url);
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(DataFolder = dataFolder ?? NewFolder());
            process = Process.Start(info);
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            Screen = ReadScreen();
        }

        public string Screen { get; private set; }

        public string DataFolder { get; }

        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "eventapp-device-" + Guid.NewGuid().ToString("N"));

        // The phone of a user who has signed in as Anna and entered the event: the app starts at the event's menu.
        public static DeviceProcess AtEventMenu()
        {
            lock (templateLock)
            {
                if (menuTemplate == null)
                {
                    var folder = NewFolder();
                    using (var device = new DeviceProcess(folder))
                    {
                        device.SignInAsAnna();
                        device.EnterTheEvent();
                    }
                    menuTemplate = folder;
                }
                var copy = NewFolder();
                Copy(menuTemplate, copy);
                var phone = new DeviceProcess(copy);
                Assert.True(phone.Screen.StartsWith("== BrandActivity\n"), phone.Screen);
                return phone;
            }
        }

        // From the first screen, with the policy ticked: Anna signs in and the app asks for an event's code.
        public void SignInAsAnna()
        {
            Do("tap checkbox", "MainActivity");
            Do("tap txt_signup_footer", "LoginActivity");
            Do("type txtUsername anna@example.com", "LoginActivity");
            Do("type txtPassword summit2030", "LoginActivity");
            Do("tap BtnLogin", "AddEventActivity");
        }

        // From the event code screen: SUMMIT30 is entered, the interests skipped; returns the event's menu.
        public string EnterTheEvent()
        {
            Do("type edit_AddEvent_Search SUMMIT30", "AddEventActivity");
            Do("tap imageSearchIcon", "EventDetailsActivity");
            Do("tap Continue", "InterestActivity");
            return Do("tap btnSkip", "BrandActivity");
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var folder in Directory.GetDirectories(from))
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        public string Command(string command)
        {
            process.StandardInput.WriteLine(command);
            return Screen = ReadScreen();
        }

        // A command that must leave the given activity (or "Activity / Page") on the screen.
        public string Do(string command, string expected)
        {
            var screen = Command(command);
            Assert.True(screen.StartsWith("== " + expected + "\n"), command + " gave:\n" + screen);
            return screen;
        }

        // A screen ends with an empty line.
        string ReadScreen()
        {
            var read = Task.Run(() =>
            {
                var text = new StringBuilder();
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null && line.Length > 0)
                    text.Append(line).Append('\n');
                return text.ToString();
            });
            Assert.True(read.Wait(TimeSpan.FromMinutes(2)), "the device did not answer");
            return read.Result;
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.WriteLine("quit");
                if (!process.WaitForExit(10000))
                    process.Kill(true);
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}
