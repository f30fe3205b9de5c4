/*
 * Tests the Penabled setup program end to end, either by calling its private Main in this process
 * through reflection or by starting Setup.exe as a child process. Both run against a Mono registry
 * kept in a temporary folder and a substitute %windir%, so the tests can create devices and read
 * back uninstall and RunOnce entries. Before each test, the constructor clears those keys,
 * rebuilds the windir tree and leaves one ACPI device. RunWizard drives the real form by running a
 * list of step functions from a WinForms timer, while RunSetup checks the silent mode's exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Penabled_Installer.Tests
{
    // Runs Setup.exe's own Main against a registry and a %windir% of the tests' own, made before anything reads the registry.
    public class SetupTests
    {
        /// <summary>
        /// The entry an install writes and a removal deletes. Tests treat a null OpenSubKey result
        /// as "nothing installed".
        /// </summary>
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\IxnetecPenabled";
        const string RunOnceKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";
        /// <summary>
        /// A fresh GUID in "N" form (32 hex digits) gives each test run its own folder, so
        /// leftovers from earlier runs are never read.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "penabled-tests-" + Guid.NewGuid().ToString("N"));
        static readonly string RegistryPath = Path.Combine(Root, "registry");
        /// <summary>
        /// Mono keeps each registry key as a folder under MONO_REGISTRY_PATH, so creating a folder
        /// here makes a subkey of Enum\ACPI appear to the code under test.
        /// </summary>
        static readonly string Acpi = Path.Combine(RegistryPath, "LocalMachine", "system", "currentcontrolset", "enum", "acpi");
        static readonly string Windir = Path.Combine(Root, "windows");
        /// <summary>
        /// The folder where installed files are expected. AssertInstalled also compares the
        /// registry strings against this path.
        /// </summary>
        static readonly string Penabled = Path.Combine(Windir, "System32", "wtablet", "Penabled");

        static SetupTests()
        {
            // Child processes started by RunSetup inherit these variables, so Setup.exe sees the
            // same registry and windir.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryPath);
            Environment.SetEnvironmentVariable("windir", Windir);
        }

        // Keys are deleted through the registry alone: Mono keeps the ones it has opened.
        public SetupTests()
        {
            // RunSetup finds Setup.exe through the current directory, and one test moves it to
            // Root. Resetting it here keeps later tests unaffected.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            ResetMain();
            // Passing false means a missing key is not an error on a clean first run.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(RunOnceKey, false);
            if (Directory.Exists(Windir))
                Directory.Delete(Windir, true);
            // Drivers is created up front so the removal test can drop a driver file into it.
            Directory.CreateDirectory(Path.Combine(Windir, "System32", "Drivers"));
            // Every test starts with WACF004 present. Tests that need another device replace it.
            Devices("WACF004");
        }

        // Main's static fields stay set within one process: each run starts from their first values.
        static void ResetMain()
        {
            SetStatic("silent", false);
            SetStatic("runOnce", false);
            SetStatic("hwID", "");
            FieldInfo iType = typeof(Form1).GetField("iType", BindingFlags.NonPublic | BindingFlags.Static);
            // The enum type is taken from the field itself, and its member named usage is parsed
            // by name.
            iType.SetValue(null, Enum.Parse(iType.FieldType, "usage"));
        }

        static void SetStatic(string name, object value)
        {
            typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        // The devices under HKLM\SYSTEM\CurrentControlSet\Enum\ACPI, each folder named in capitals as Windows names it.
        static void Devices(params string[] names)
        {
            // Existing device folders are removed first, so each call replaces the whole device
            // list rather than adding to it.
            if (Directory.Exists(Acpi))
                foreach (string device in Directory.GetDirectories(Acpi))
                    Directory.Delete(device, true);
            foreach (string name in names)
                Directory.CreateDirectory(Path.Combine(Acpi, name));
        }

        // Main in this process; every tenth of a second the next step runs, and moves on once it returns true.
        // A wizard still open after 10 seconds is closed, and the test fails.
        static void RunWizard(string[] args, params Func<Form, bool>[] steps)
        {
            // Index of the first step that has not yet returned true.
            int next = 0;
            bool timedOut = false;
            DateTime deadline = DateTime.Now.AddSeconds(10);
            // A WinForms timer ticks through the message loop that Main runs on this thread. Steps
            // can therefore touch controls directly.
            System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer();
            driver.Interval = 100;
            driver.Tick += (sender, e) =>
            {
                // The deadline is checked before any step. Application.Exit closes every form, so
                // Main returns and the asserts below report the timeout.
                if (DateTime.Now > deadline)
                {
                    timedOut = true;
                    Application.Exit();
                }
                else if (Application.OpenForms.Count > 0 && next < steps.Length && steps[next](Application.OpenForms[0]))
                    next++;
            };
            driver.Start();
            try
            {
                // Main is private and static. The string array is wrapped in object[] so it
                // arrives as Main's single parameter, and Invoke blocks until the wizard closes.
                typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                // Disposing in finally stops the timer even if Main throws, so it cannot tick into
                // the next test.
                driver.Dispose();
            }
            Assert.False(timedOut, "the wizard was still open");
            // With two steps, next must have reached 2, meaning both returned true before the form
            // closed.
            Assert.Equal(steps.Length, next);
        }

        // Setup.exe from the output folder as its own process, which Mono starts as a managed program;
        // its exit code is the device installer's status, 0 for success.
        static void RunSetup(string arguments, bool succeeds = true)
        {
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(Environment.CurrentDirectory, "Setup.exe"), arguments);
            // The child process is started directly rather than through the shell.
            start.UseShellExecute = false;
            using (Process setup = Process.Start(start))
            {
                // WaitForExit returns false if Setup.exe is still running after 60 seconds.
                Assert.True(setup.WaitForExit(60000));
                // When succeeds is false, the exit code must be nonzero.
                Assert.Equal(succeeds, setup.ExitCode == 0);
            }
        }

        static void AssertInstalled()
        {
            using (RegistryKey entry = Registry.LocalMachine.OpenSubKey(UninstallKey))
            {
                Assert.Equal("Ixnetec Penabled Driver", entry.GetValue("DisplayName"));
                // The recorded uninstaller is started with /r, the switch that selects removal.
                Assert.Equal(Penabled + @"\uninst.exe /r", entry.GetValue("UninstallString"));
                Assert.Equal(Penabled + @"\uninst.exe", entry.GetValue("DisplayIcon"));
            }
            Assert.True(File.Exists(Path.Combine(Penabled, "uninst.exe")));
            Assert.True(File.Exists(Path.Combine(Penabled, "PenInst.dll")));
        }

        static bool Finished(Form form)
        {
            // lblFinished is hidden at design time, so seeing it together with an enabled Finish
            // button marks the end of a run.
            return Shown(form, "lblFinished") && form.Controls["btnFinish"].Enabled;
        }

        static bool Shown(Form form, string name)
        {
            return form.Controls[name].Visible;
        }

        static bool Press(Form form, string name)
        {
            ((Button)form.Controls[name]).PerformClick();
            return true;
        }

        [Theory]
        [InlineData("/r", "btnRemove", "btnInstall")]
        [InlineData("/i", "btnInstall", "btnRemove")]
        [InlineData(null, "btnInstall", "btnRemove")]
        public void WizardShowsTheButtonOfItsSwitchAndCancelChangesNothing(string option, string shown, string hidden)
        {
            // These start at the failing values, so a step that never runs fails the asserts
            // below.
            bool shownVisible = false, hiddenVisible = true;
            // A null option passes no arguments. The data expects this to behave like /i.
            RunWizard(option == null ? new string[0] : new[] { option }, form =>
            {
                shownVisible = Shown(form, shown);
                hiddenVisible = Shown(form, hidden);
                return Press(form, "btnCancel");
            });

            Assert.True(shownVisible);
            Assert.False(hiddenVisible);
            // Cancel must leave no uninstall entry behind.
            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
        }

        [Theory]
        [InlineData("/i /s", "WACF004")]
        [InlineData("/u /s", "WACF006")]
        public void SilentInstallAndUpdateRecordTheUninstaller(string arguments, string device)
        {
            // Replaces the default device. /u is paired with WACF006 and /i with WACF004.
            Devices(device);
            RunSetup(arguments);
            AssertInstalled();
        }

        [Theory]
        [InlineData(true, new[] { "IxnetecDelPath1", "IxnetecDelPath2", "IxnetecDelPenInst.dll", "IxnetecDeluninst.exe" })]
        [InlineData(false, new[] { "IxnetecDelPath1", "IxnetecDelPath2" })]
        public void SilentRemoveDeletesTheEntryAndTheDriverAndSchedulesTheFolder(bool installed, string[] scheduled)
        {
            // After an install, the scheduled names also include the two installed files.
            if (installed)
                RunSetup("/i /s");
            string driver = Path.Combine(Windir, "System32", "Drivers", "wacomisdpen.sys");
            // An empty driver file gives the removal something to delete.
            File.WriteAllText(driver, "");

            RunSetup("/r /s");

            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
            Assert.False(File.Exists(driver));
            using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(RunOnceKey))
                Assert.Equal(scheduled, runOnce.GetValueNames().OrderBy(name => name, StringComparer.Ordinal));
        }

        [Fact]
        public void SilentInstallWithoutAPenWritesNothing()
        {
            // The only device is PNP0C0A, so setup must fail and create neither the entry nor the
            // Penabled folder.
            Devices("PNP0C0A");
            RunSetup("/i /s", false);

            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
            Assert.False(Directory.Exists(Penabled));
        }

        [Fact]
        public void WizardInstallsThenRemoves()
        {
            // The second step keeps returning false until the finished state appears, and only
            // then presses Finish.
            RunWizard(new[] { "/i" }, form => Press(form, "btnInstall"), form => Finished(form) && Press(form, "btnFinish"));
            AssertInstalled();

            // Main's static fields keep the values from the first run, so they are reset before
            // the second run in this process.
            ResetMain();
            RunWizard(new[] { "/r" }, form => Press(form, "btnRemove"), form => Finished(form) && Press(form, "btnFinish"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
        }

        [Fact]
        public void WizardShowsTheDeviceInstallersFailure()
        {
            // No InstFiles\penabled.inf here, so the device installer answers ERROR_FILE_NOT_FOUND.
            Environment.CurrentDirectory = Root;
            // Read on every tick until the end, so it holds the text shown when Finish is pressed.
            string finished = null;
            RunWizard(new[] { "/i" }, form => Press(form, "btnInstall"), form =>
            {
                finished = form.Controls["lblFinished"].Text;
                return Finished(form) && Press(form, "btnFinish");
            });

            // The status is shown in hex, padded to eight digits.
            Assert.StartsWith("Setup failed with error 0x00000002.", finished);
            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
        }
    }
}
