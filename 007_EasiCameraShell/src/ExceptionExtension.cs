/*
 * Installs three process-wide exception handlers on attach; Detach removes none. UI dispatcher
 * exceptions are marked handled, so the app keeps running, and logged as fatal. Unhandled
 * exceptions from other threads go to EC.MyouService and are logged as fatal; App.LoadExtensions
 * attaches MyouExtension before this. Unobserved task exceptions are logged as errors, and an
 * error while logging is logged once more and then swallowed.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Sytazo.Windows.Threading;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;
using EasiCamera.Communication;
using EasiCamera.Shell.Properties;
using Sytazo;
using Sytazo.Composition;
using Sytazo.Configurations;
using Sytazo.IO;
using Sytazo.Windows.Notifications;
using EasiCamera.Annotations;
using EasiCamera.Business;
using EasiCamera.Helpers;
using EasiCamera.Shell;

namespace EasiCamera.Shell
{
    internal class ExceptionExtension : IExtension<App>
    {
        public void Attach(App owner)
        {
            // catch exceptions in the main UI thread
            owner.DispatcherUnhandledException +=
                (sender, args) =>
                {
                    args.Handled = true;
                    Log.Fatal("DispatcherUnhandledException", args.Exception);
                };
            //this will catch exceptions on a Background thread
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                EC.MyouService.PostException(args);
                // ExceptionObject is typed as object, so it is wrapped in a new Exception through
                // its string form.
                Log.Fatal("UnhandledException", new Exception(args.ExceptionObject.ToString()));
            };
            // catch exceptions in other tasks
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                try
                {
                    Log.Error("TaskSchedulerError", e.Exception);
                }
                catch (Exception exception)
                {
                    try
                    {
                        Log.Error("Handle TaskSchedulerError Error", exception);
                    }
                    catch (OutOfMemoryException)
                    {
                        // do nothing 
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }
                }
            };
        }

        public void Detach(App owner)
        {
        }
    }
}
