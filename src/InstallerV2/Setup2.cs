/*
 * Installs, updates or removes a pen device driver through native calls into PenInst.dll, either
 * silently from the command line or through a small wizard form. Main checks for administrator
 * rights, picks a hardware ID from the ACPI enumeration key and parses the switches into static
 * fields that every later step reads. In silent mode Main calls doInstall, doUpdate or doRemove
 * directly and returns its status as the exit code. Otherwise the form's buttons start two timers:
 * one blinks a progress label, and the other runs the same operation once and then shows the
 * result. A successful install or update copies the setup program and DLL under the Windows
 * directory and registers them as the uninstaller, whose command line later runs this program in
 * remove mode.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;
using System.Threading ;


namespace Penabled_Installer
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		protected ResourceManager LocRM;

		private System.Windows.Forms.Button btnInstall;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.PictureBox picTitle;

        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Label lblInstructionsInstall;

        private System.Windows.Forms.Label lblInstallProgress;       

        /// <summary>
        /// Operation chosen by the first command-line argument; usage means no valid switch was
        /// given, and Main turns it into update before showing the form.
        /// </summary>
        private enum installType
        {
            install,
            update,
            remove,
            usage
        }
        /// <summary>
        /// Set only when the second argument is /s; a /s in first place is not a mode switch and
        /// leads to the usage message.
        /// </summary>
        private static bool silent = false;
        private static installType iType = installType.usage;
        /// <summary>
        /// Stays empty until Main finds one of three listed device names under the ACPI key; the
        /// button handlers refuse to proceed while it is empty, and if several match, the last one
        /// in enumeration order wins.
        /// </summary>
        private static string hwID = "";

        private System.Windows.Forms.Label lblInstructionsRemove;
        private System.Windows.Forms.Label lblRemoveProgress;

        /// <summary>
        /// Each native call returns 0 on success; any other value is treated as an error code,
        /// shown in hex by the form or returned as the exit code in silent mode.
        /// </summary>
        [DllImport("PenInst.dll")]
        public static extern uint DevInstall(string hardwareID, string infFile);

        [DllImport("PenInst.dll")]
        public static extern uint DevUpdate(string hardwareID, string infFile);

        [DllImport("PenInst.dll")]
        public static extern uint DevRemove(string hardwareID);

         [DllImport("PenInst.dll")]
        public static extern uint DevTest();


        private System.Timers.Timer timer1;
        private System.Windows.Forms.Button btnFinish;
        private System.Timers.Timer timerStartInstall;
        private System.Windows.Forms.Label lblFinished;
        /// <summary>
        /// Keeps the operation from running twice; it is set before the work starts, so a later
        /// call or timer event finds it true and skips the work.
        /// </summary>
        private static bool runOnce = false;

        


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
            InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
            WindowsBuiltInRole adminGroup = WindowsBuiltInRole.Administrator;
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool isAdmin = principal.IsInRole(adminGroup);

            //Check to see what HID we should be installing.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\ACPI");

            // The operation writes under HKLM and the system directory, so without administrator
            // membership the program stops here before touching anything.
            if (!isAdmin)
            {
                MessageBox.Show("This operation requires Administrative Privileges.");
                return;
            }

            // Exact, case-sensitive comparison against the subkey names; a machine with none of
            // the three leaves hwID empty.
            foreach (String s in rk.GetSubKeyNames())
            {
                if (s.CompareTo("WACF004") == 0 || s.CompareTo("WACF005") == 0 || s.CompareTo("WACF006") ==0)
                    hwID = "ACPI\\" + s;
            }

            // Switches are compared case-insensitively through ToLower; the three mode checks
            // below each may set iType, but at most one can match args[0].
            if (args.Length > 1)
                if (args[1].ToLower().CompareTo("/s") == 0)
                    silent = true;

            if (args.Length > 0)
                if (args[0].ToLower().CompareTo("/i") == 0)
                    iType = Penabled_Installer.Form1.installType.install;

            if (args.Length > 0)
                if (args[0].ToLower().CompareTo("/u") == 0)
                    iType = Penabled_Installer.Form1.installType.update;

            if (args.Length > 0)
                if (args[0].ToLower().CompareTo("/r") == 0)
                    iType = Penabled_Installer.Form1.installType.remove;

            // Reached with usage only when an argument was given but was not /i, /u or /r, for
            // example "setup /x" or "setup /s".
            if (args.Length > 0)
                if (iType == installType.usage)
                {
                    MessageBox.Show("Usage: setup [/i | /u | /r] [/s]    /i = install /u = update /r = remove /s = silent");
                    return;
                }

            if (!silent)
            {
                // With no arguments at all the form falls back to the update path, so a plain
                // launch of Setup.exe shows the install wizard.
                if (iType == installType.usage)
                    iType = installType.update;
 
                Application.Run(new Form1());
            }
            else
            {

                if (!runOnce)
                {
                    runOnce = true;
                    switch (iType)
                    {
                        case installType.install:
                            // The uint status is cast to int, which in the default unchecked
                            // context turns a status with the high bit set, such as 0x80000000,
                            // into a negative exit code.
                            Environment.ExitCode = (int)doInstall();
                            break;
                        case installType.update:
                            Environment.ExitCode = (int)doUpdate();
                            break;
                        case installType.remove:
                            Environment.ExitCode = (int)doRemove();
                            break;
                        default:
                            break;
                    }
                }
            }

		}


        /// <summary>
        /// Mirrors doInstall but calls DevUpdate; on status 0 it copies itself and the DLL under
        /// the Windows directory and writes the same uninstall entry, then returns the native
        /// status unchanged.
        /// </summary>
        static uint doUpdate()
        {
            uint devStatus = 0;
                    
                    // The INF path is relative, so it resolves against the current working
                    // directory, which must contain the InstFiles folder.
                    devStatus = DevUpdate(hwID, Path.Combine("InstFiles", "penabled.inf"));

                    //If we are successful we want to place ourselves in the windows directory. This is so that if another
                    //uninstaller is found (i.e. better one) we can switch the uninstaller.

                    if (devStatus == 0)
                    {

                        string windir = System.Environment.GetEnvironmentVariable("windir");
                        string tabletWindir = Path.Combine(windir, "System32", "wtablet", "Penabled");

                        Directory.CreateDirectory(tabletWindir);

                        // Setup.exe and PenInst.dll are also read from the current directory;
                        // overwrite is true, so repeating the operation replaces the earlier
                        // copies instead of throwing.
                        File.Copy("Setup.exe", Path.Combine(tabletWindir, "uninst.exe"), true);
                        File.Copy("PenInst.dll", Path.Combine(tabletWindir, "PenInst.dll"), true);

                        //Place ourselves in the UninstallerPath.
                        RegistryKey newUninstallReg = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\IxnetecPenabled");
                        newUninstallReg.SetValue("DisplayName", "Ixnetec Penabled Driver");
                        // The uninstall command runs the copied program with /r and no /s, so
                        // Windows launches the form in remove mode.
                        newUninstallReg.SetValue("UninstallString", tabletWindir + @"\uninst.exe /r");
                        newUninstallReg.SetValue("DisplayIcon", tabletWindir + @"\uninst.exe");

                    }

               
            return (devStatus);
        }

		/// <summary>
		/// Calls DevInstall and, only when it returns 0, performs the same copy and registry steps
		/// as doUpdate; a nonzero status is returned without touching files or the registry.
		/// </summary>
		static uint doInstall()
		{

            uint devStatus = 0;

            devStatus = DevInstall(hwID, Path.Combine("InstFiles", "penabled.inf"));

            //If we are successful we want to place ourselves in the windows directory. This is so that if another
            //uninstaller is found (i.e. better one) we can switch the uninstaller.

            if (devStatus == 0)
            {
                string windir = System.Environment.GetEnvironmentVariable("windir");
                string tabletWindir = Path.Combine(windir, "System32", "wtablet", "Penabled");
               
                Directory.CreateDirectory(tabletWindir);
                
                File.Copy("Setup.exe", Path.Combine(tabletWindir, "uninst.exe"), true);
                File.Copy("PenInst.dll", Path.Combine(tabletWindir, "PenInst.dll"), true);

                //Place ourselves in the UninstallerPath.
                RegistryKey newUninstallReg = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\IxnetecPenabled");
                newUninstallReg.SetValue("DisplayName", "Ixnetec Penabled Driver");
                newUninstallReg.SetValue("UninstallString", tabletWindir + @"\uninst.exe /r");
                newUninstallReg.SetValue("DisplayIcon", tabletWindir + @"\uninst.exe");
                
            }

			return(devStatus);
		}


		/// <summary>
		/// Calls DevRemove and, on status 0, deletes the uninstall entry and the driver file, then
		/// schedules deletion of the installed folder through RunOnce values, because the running
		/// uninst.exe and its loaded PenInst.dll live in that folder.
		/// </summary>
		static uint doRemove()
        {

            uint devStatus = 0;

            devStatus = DevRemove(hwID);

            if (devStatus == 0)
            {
                string windir = System.Environment.GetEnvironmentVariable("windir");
                string tabletWindir = Path.Combine(windir, "System32", "wtablet");
                string ixnetecDriverPath = Path.Combine(windir, "System32", "Drivers", "wacomisdpen.sys");

                //Remove the registry entry
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\IxnetecPenabled", false);

                // File.Delete raises no error when the file is already gone.
                File.Delete(ixnetecDriverPath);
              
                //Create RunOnce Entries - but make execution necessary files.

                RegistryKey run1 = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce");

                DirectoryInfo di = new DirectoryInfo(Path.Combine(tabletWindir, "Penabled"));

                // create the RunOnce entries
                run1.SetValue("IxnetecDelPath1", @"command.com /c rmdir " + tabletWindir);
                // rmdir without switches removes only empty folders, so these entries can succeed
                // only once the per-file del entries have emptied Penabled.
                run1.SetValue("IxnetecDelPath2", @"command.com /c rmdir " + tabletWindir + @"\Penabled");

                // A missing Penabled folder yields an empty array, so no per-file entries are
                // written.
                FileInfo[] rgFiles = di.Exists ? di.GetFiles() : new FileInfo[0];

                foreach (FileInfo fi in rgFiles)
                {
                    run1.SetValue("IxnetecDel" + fi.Name, @"command.com /c del " + tabletWindir + @"\Penabled\" + fi.Name);
                }

               
            }


            return (devStatus);
		}



      
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void btnFinish_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

		/// <summary>
		/// Puts the form into its progress state by hiding Cancel, showing a disabled Finish and
		/// starting both timers; the work itself runs in timerStartInstall_Elapsed, so the click
		/// returns at once.
		/// </summary>
		private void btnInstall_Click(object sender, System.EventArgs e)
		{
            if (hwID.Length == 0)
            {
                MessageBox.Show("No valid Ixnetec HardwareID was found.");
                return;
            }


			lblInstallProgress.Visible		= true;
            btnCancel.Visible = false;
            btnFinish.Visible = true;
            btnFinish.Enabled = false;
            btnInstall.Enabled = false;


            timer1.Enabled = true;
            timerStartInstall.Enabled = true;
          

		}

		/// <summary>
		/// Same sequence as the install button, with the remove labels; both share
		/// timerStartInstall, which reads iType to pick the operation.
		/// </summary>
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
            if (hwID.Length == 0)
            {
                MessageBox.Show("No valid Ixnetec HardwareID was found.");
                return;
            }

			lblRemoveProgress.Visible		= true;
            btnCancel.Visible = false;
            btnFinish.Visible = true;
            btnFinish.Enabled = false;
            btnRemove.Enabled = false;

            timer1.Enabled = true;
            timerStartInstall.Enabled = true;
		}


        /// <summary>
        /// Install and update show the same controls; the default branch leaves the designer
        /// visibility untouched, and Main never shows the form with usage.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {


            switch (iType)
            {
                case installType.install:
                    btnInstall.Visible = true;
                    lblInstructionsInstall.Visible = true;
                    btnCancel.Visible = true;
                    btnRemove.Visible = false;
                    btnFinish.Visible = false;
                    lblInstructionsRemove.Visible = false;
                    lblRemoveProgress.Visible = false;
                    lblInstallProgress.Visible = false;
                    break;

                case installType.update:
                    btnInstall.Visible = true;
                    lblInstructionsInstall.Visible = true;
                    btnCancel.Visible = true;
                    btnRemove.Visible = false;
                    btnFinish.Visible = false;
                    lblInstructionsRemove.Visible = false;
                    lblRemoveProgress.Visible = false;
                    lblInstallProgress.Visible = false;
                    break;

                case installType.remove:
                    btnRemove.Visible = true;
                    lblInstructionsRemove.Visible = true;
                    lblInstructionsInstall.Visible = false;
                    btnCancel.Visible = true;
                    btnInstall.Visible = false;
                    btnFinish.Visible = false;
                    lblRemoveProgress.Visible = false;
                    lblInstallProgress.Visible = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Flips the matching progress label on every tick, making it blink until
        /// timerStartInstall_Elapsed disables this timer.
        /// </summary>
        private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            switch (iType)
            {
                case installType.install:
                    lblInstallProgress.Visible = !lblInstallProgress.Visible;
                    break;
                case installType.update:
                    lblInstallProgress.Visible = !lblInstallProgress.Visible;
                    break;
                case installType.remove:
                    lblRemoveProgress.Visible = !lblRemoveProgress.Visible;
                    break;
                default:
                    break;
            }
        }

        private void timerStartInstall_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Disabled first so the operation is triggered by a single tick; runOnce also blocks a
            // second run.
            timerStartInstall.Enabled = false;
            uint devStatus = 0;
            if (!runOnce)
            {
                runOnce = true;
                switch (iType)
                {
                    case installType.install:
                        devStatus = doInstall();
                        break;
                    case installType.update:
                        devStatus = doUpdate();
                        break;
                    case installType.remove:
                        devStatus = doRemove();
                        break;
                    default:
                        // With usage no work runs and the form stays in its progress state, with
                        // Finish still disabled.
                        return;
                }
            }
            timer1.Enabled = false;
            btnFinish.Enabled = true;
            lblInstallProgress.Visible = false;
            lblRemoveProgress.Visible = false;
            lblInstructionsRemove.Visible = false;
            lblInstructionsInstall.Visible = false;
            // The status is shown as eight hex digits, for example 5 gives 0x00000005; when the
            // operation succeeded or was skipped, devStatus is 0 and the label keeps its designer
            // text.
            if (devStatus != 0)
                lblFinished.Text = "Setup failed with error 0x" + devStatus.ToString("X8") + ". Click Finish to close.";
            lblFinished.Visible = true;
        }
	}
}
