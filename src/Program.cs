using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;


namespace IxneTra
{
    static class Program
    {
        static Mutex mutex;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Any command-line argument at all triggers the reset; the value is never
                // inspected.
                if (args.Length != 0)
                {
                    //Reset all settings and logout
                    Common.ResetResources();
                }
                bool createdNew;
                // Named mutex keyed on the product name, requested as initially owned; createdNew
                // is true only for the first running copy, so a second launch shows the message
                // instead of opening another sign-in window.
                mutex = new Mutex(true, Application.ProductName, out createdNew);

                if (createdNew)
                {
                    // Runs on every first-instance launch, rewriting the Run entry and shell
                    // folder each time.
                    AddApplicationToStartup();
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Login());


                    // Released only after Application.Run returns, so the single-instance lock is
                    // held for the whole life of the sign-in window.
                    mutex.ReleaseMutex();
                }
                else
                {
                    MessageBox.Show("Application " + Application.ProductName + " is already running");
                }

            }
            catch (Exception ex)
            {

                VeldefenSyncingLog.ErrorLog(Common.GetExceptionDetails(ex));
            }
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            VeldefenSyncingLog.ErrorLog(e.Exception.Message);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            VeldefenSyncingLog.ErrorLog((e.ExceptionObject as Exception).Message);
        }

        public static void AddApplicationToStartup()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
            {
                // The executable's path is wrapped in quotes so a folder containing spaces still
                // starts correctly.
                key.SetValue("IxneTra", "\"" + System.Reflection.Assembly.GetExecutingAssembly().Location + "\"");
            }

            // Sets the desktop folder
            Common.fnCreateShellFolder("4cd32313-9e7e-4fb9-b1f6-fc63a71731e8", "Norvinix", System.IO.Path.Combine(Common.GetWorkingDirectory(), "Norvinix"), System.IO.Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "IxneTra.exe") + ",0");
        }
    }



}
