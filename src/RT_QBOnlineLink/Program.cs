using System;
using System.Threading;
using System.Windows.Forms;
using EntityServices.Services;
using DevExpress.XtraEditors;
using System.IO;
using RT_CoreUi;

namespace RT_QBOnlineLink
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
          
            try
            {
                // initiallyOwned is true, so the creating instance already owns the mutex and the
                // WaitOne in CheckAndRunApp then succeeds recursively.
                using (Mutex mutex = new Mutex(true, "RT_QbDesktopLink"))
                {
                    bool obtainedMutex = false;
                    try
                    {
                        CheckAndRunApp(mutex);
                    }
                    catch (AbandonedMutexException)
                    {
                        // a previous instance ended without releasing the mutex: this instance now holds it
                        obtainedMutex = true;
                        // Ownership has now passed to this thread, so the repeated WaitOne
                        // succeeds.
                        CheckAndRunApp(mutex);
                    }
                    finally
                    {
                        if (obtainedMutex)
                            mutex.ReleaseMutex();
                    }

                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

        }

        private static void CheckAndRunApp(Mutex mutex)
        {

            // check whether another instance already holds the mutex
            if (!mutex.WaitOne(TimeSpan.Zero, true))
            {
                XtraMessageBox.Show("Another instance is already running!");
                Application.Exit();
                return;
            }
            // These must run before any window is created, because
            // SetCompatibleTextRenderingDefault throws once one exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // ensure log directory exists in the current directory on start up
            string logDir = Path.Combine(Environment.CurrentDirectory, "Logs");
            // The folder sits under the current directory, so its location depends on how the app
            // is launched.
            if (!Directory.Exists(logDir))
                Directory.CreateDirectory(logDir);


            // ensure log directory exists in the program data directory on start up
            string programDataLogDir = "C:\\ProgramData\\DaldaRix\\RT_QBOnlineLink\\Logs";

            if (!Directory.Exists(programDataLogDir))
                Directory.CreateDirectory(programDataLogDir);

            try
            {
                Application.Run(new MainFormQBO());
            }
            catch (Exception ex)
            {
                // The exception is rethrown after logging, so Main's handler logs it again with
                // ExCoreInfo.
                LoggingService.Instance.LogException(ex); throw;
            }
        }
    }
}
