/*
 * Answers three questions for commands: whether capture is possible, whether rotation is possible,
 * and whether insertion into the note client is allowed. Capture and rotation use the same test: a
 * main window that is not minimized and a camera instance on the main preview element.
 * CanInsertIntoEasiNote combines the process and registry checks from SoftwareUtil and returns the
 * outcome as an ErrorInfo.
 */
using EasiCamera.Util;
using System;
using Sytazo.Windows.Localization;
using System.Windows;
using Sytazo.Composition;
using Sytazo.EasiCloud.Client;
using Sytazo.IO;
using EasiCamera.Business.Services;

namespace EasiCamera.Business.Helpers
{
    public static class CommandHelper
    {
        public static bool CanCaptureImage()
        {
            // With no main window the null-conditional yields null, which is not Minimized, so
            // only the camera check decides.
            return Application.Current.MainWindow?.WindowState != WindowState.Minimized &&
                   EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance != null;
        }

        public static bool CanRotate()
        {
            return Application.Current.MainWindow?.WindowState != WindowState.Minimized &&
                   EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance != null;
        }

        public static ErrorInfo CanInsertIntoEasiNote()
        {
            var noError = true;
            var errorText = string.Empty;
            // Either of the two server process names is enough; with neither, the check fails.
            if (!SoftwareUtil.IsEasinoteServerValid() && !SoftwareUtil.IsEasinoteServer3Valid())
            {
                noError = false;
                errorText = Lang.Get("Lang.Error.NoEnServer");
            }

            if (EasiNoteHunter.SnapShot().CurrentVersion < Version.Parse("5.0.15.0"))
            {
                Log.Info($"To check EasiNote exist? EasiNote version is {EasiNoteHunter.SnapShot().CurrentVersion}, less than {"5.0.15.0"}");
                if (!SoftwareUtil.IsEasinote3Valid() && !SoftwareUtil.IsEasinote3CValid() && !SoftwareUtil.IsEasinote5Valid())
                {
                    noError = false;
                    errorText = Lang.Get("Lang.Error.EasiNoteNotRunning");
                }
            }

            return new ErrorInfo(noError, errorText);
        }
    }

    /// <summary>
    /// default(ErrorInfo) has NoError false and a null ErrorText, while CanInsertIntoEasiNote
    /// always sets at least an empty string.
    /// </summary>
    public struct ErrorInfo
    {
        public bool NoError { get; private set; }

        public string ErrorText { get; private set; }

        public ErrorInfo(bool noError, string errorText)
        {
            NoError = noError;
            ErrorText = errorText;
        }
    }
}
