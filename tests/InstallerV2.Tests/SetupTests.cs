using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Penabled_Installer.Tests
{
    // Runs Setup.exe's own Main against a registry and a %windir% of the tests' own, made before anything reads the registry.
    public class SetupTests
    {
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\IxnetecPenabled";
        static readonly string Root = Path.Combine(Path.GetTempPath(), "penabled-tests-" + Guid.NewGuid().ToString("N"));
        static readonly string RegistryPath = Path.Combine(Root, "registry");
        static readonly string Acpi = Path.Combine(RegistryPath, "LocalMachine", "system", "currentcontrolset", "enum", "acpi");
        static readonly string Windir = Path.Combine(Root, "windows");

        static SetupTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryPath);
            Environment.SetEnvironmentVariable("windir", Windir);
        }

        public SetupTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            SetStatic("silent", false);
            SetStatic("runOnce", false);
            SetStatic("hwID", "");
            FieldInfo iType = typeof(Form1).GetField("iType", BindingFlags.NonPublic | BindingFlags.Static);
            iType.SetValue(null, Enum.Parse(iType.FieldType, "usage"));
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            Devices("WACF004");
        }

        static void SetStatic(string name, object value)
        {
            typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        // The devices under HKLM\SYSTEM\CurrentControlSet\Enum\ACPI, each folder named in capitals as Windows names it.
        static void Devices(params string[] names)
        {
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
            int next = 0;
            bool timedOut = false;
            DateTime deadline = DateTime.Now.AddSeconds(10);
            System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer();
            driver.Interval = 100;
            driver.Tick += (sender, e) =>
            {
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
                typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                driver.Dispose();
            }
            Assert.False(timedOut, "the wizard was still open");
            Assert.Equal(steps.Length, next);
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
            bool shownVisible = false, hiddenVisible = true;
            RunWizard(option == null ? new string[0] : new[] { option }, form =>
            {
                shownVisible = Shown(form, shown);
                hiddenVisible = Shown(form, hidden);
                return Press(form, "btnCancel");
            });

            Assert.True(shownVisible);
            Assert.False(hiddenVisible);
            Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallKey));
        }
    }
}
