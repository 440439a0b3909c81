/*
 * Starts the application by ending any other running copy, sending unhandled UI-thread exceptions
 * to the log, and then handing control to the Prism/MEF bootstrapper, which builds the shell.
 */
namespace solvivio.gripper.app
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using System.Diagnostics;
    using solvivio.gripper.infrastructure.log;

    using Application = System.Windows.Application;

    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // check if there is another copies progress.
            var productName = System.Windows.Forms.Application.ProductName;
            // GetProcessesByName matches the executable name without its extension, so other
            // copies are found only when the product name equals that name.
            var processes = Process.GetProcessesByName(productName);

            foreach (var process in processes)
            {
                if (process.Id != Process.GetCurrentProcess().Id)
                {
                    // Failures such as a process that has already exited are ignored, so startup
                    // continues.
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                }
            }
            base.OnStartup(e);
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            new BootStrapper().Run();
        }
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error("Dispatcher_UnhandledException", e.Exception);
            // Marking the exception handled keeps the application running after it is logged.
            e.Handled = true;
        }
    }
}
