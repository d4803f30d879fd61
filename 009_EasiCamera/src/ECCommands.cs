/*
 * Gathers the application's UI commands as static ICommand properties, so views and code share one
 * instance of each command. Each property is null until assigned elsewhere. Most setters are
 * internal, so only this assembly can set them; OpenAIMenu has a public setter. The ExecuteCommand
 * extension runs any of them with a null parameter.
 */
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;

namespace EasiCamera
{
    public static class ECCommands
    {
        #region 基础命令

        /// <summary>
        /// Window commands for closing, minimizing, restoring and maximizing, kept apart from the
        /// feature commands below.
        /// </summary>
        public static ICommand Close { get; internal set; }
        public static ICommand Minimize { get; internal set; }
        public static ICommand RestoreWindow { get; internal set; }
        public static ICommand MaximizeWindow { get; internal set; }

        #endregion

        /// <summary>
        /// Feature commands are plain properties, so binding to one before it is assigned binds to
        /// null.
        /// </summary>
        public static ICommand CaptureImage { get; internal set; }
        public static ICommand ToHardpenMode { get; internal set; }
        public static ICommand ToRoamMode { get; internal set; }

        public static ICommand ToEraseMode { get; internal set; }
        public static ICommand FreezeCamera { get; internal set; }
        public static ICommand UnFreezeCamera { get; internal set; }
        public static ICommand ZoomIn { get; internal set; }
        public static ICommand ZoomOut { get; internal set; }
        public static ICommand ClearAllInk { get; internal set; }
        public static ICommand InsertIntoEasiNote { get; internal set; }
        public static ICommand ResetCameraView { get; internal set; }
        public static ICommand ResetViewToUniform { get; internal set; }
        public static ICommand GotoEasiNote { get; internal set; }
        public static ICommand CaptureAndSendToEasiNote { get; internal set; }
        public static ICommand FluencyFirst { get; internal set; }
        public static ICommand HighQualityFirst { get; internal set; }
        public static ICommand LowFrameRate { get; internal set; }
        public static ICommand HighFrameRate { get; internal set; }
        public static ICommand OpenDenoise { get; internal set; }
        public static ICommand CloseDenoise { get; internal set; }
        public static ICommand LockFocus { get; internal set; }
        public static ICommand AutoFocus { get; internal set; }
        public static ICommand BackToEn { get; internal set; }
        public static ICommand CameraAutoMode { get; internal set; }
        public static ICommand Undo { get; internal set; }
        public static ICommand PlusBrightness { get; internal set; }
        public static ICommand MinusBrightness { get; internal set; }
        public static ICommand AutoToBrightness { get; internal set; }
        public static ICommand ToPhotoMode { get; internal set; }
        public static ICommand ToTextMode { get; internal set; }
        public static ICommand ToDynamicMode { get; internal set; }
        public static ICommand OpenOrCloseLight { get; internal set; }
        /// <summary>
        /// The only command whose setter is public.
        /// </summary>
        public static ICommand OpenAIMenu { get; set; }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="command">命令</param>
        public static void ExecuteCommand([NotNull] this ICommand command)
        {
            // CanExecute is not checked, so the command runs even when its own state says it
            // should not; NotNull is only an annotation, and a null command throws
            // NullReferenceException here.
            command.Execute(null);
        }
    }
}
