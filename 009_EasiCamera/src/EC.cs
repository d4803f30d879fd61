/*
 * Acts as a global access point for the application's services, exposing each one through a static
 * property that starts as null until startup code assigns it. Callers reach services through it,
 * e.g. `EC.BoardApi`, and must not read a property before it has been set. The base and most API
 * properties have internal setters, so only code in this assembly can assign them. The later
 * properties, from ImageEnhanceService on, have public setters and can be replaced from outside.
 * Nothing here enforces an order of assignment.
 */
using Sytazo.Net.WebServices.EventReport;
using Sytazo.Windows.Notifications;
using EasiCamera.Helpers;

namespace EasiCamera
{
    public static class EC
    {
        #region Base API

        /// <summary>
        /// Auto-properties with no initializer, so each reads as null until assigned.
        /// </summary>
        public static IAppLifeCycle App { get; internal set; }
        public static Sytazo.IAppInfo Info { get; internal set; }
        public static IAccountInfo Account { get; internal set; }
        public static AppPath Path { get; internal set; }
        public static IDialogProvider Notification { get; internal set; }
        public static INotification CameraNotification { get; internal set; }

        #endregion

        #region API

        public static IDeviceService CameraApi { get; internal set; }
        public static IWirelessCameraService WirelessCameraService { get; internal set; }
        public static IEasiCameraBoardService BoardApi { get; internal set; }
        public static IAppConfigService AppConfig { get; internal set; }
        public static Sytazo.Configurations.AppConfigurator AppConfigurator { get; internal set; }
        public static ICommunicationService Communication { get; internal set; }
        public static IImageService ImageApi { get; internal set; }
        public static IFileService FileService { get; internal set; }
        public static IMyouService MyouService { get; internal set; }
        public static IEventReporter EventReporter { get; internal set; }
        public static ISpecificQuantityReporter SpecificQuantityReporter { get; internal set; }
        public static IAutoUpdateService AutoUpdateService { get; internal set; }
        /// <summary>
        /// From here the setters are public, unlike the internal setters above.
        /// </summary>
        public static IImageEnhanceService ImageEnhanceService { get; set; }
        public static IEasiCameraUndoRedoProvider UndoRedo { get; set; }
        public static IContrastViewService ContrastViewService { get; set; }
        public static IUiService UiService { get; set; }
        public static IShareService ShareService { get; set; }

        /// <summary>
        /// ftp服务
        /// </summary>
        public static IFtpService FtpService { get; set; }

        public static ICameraSlideSelfAdapter CameraSlideSelfAdapter { get; set; }

        public static ITrapezoidCalibrateService TrapezoidCalibrateService { get; set; }
        public static ICloudResourceProvider CloudResource { get; set; }
        public static IFirmwareOtaService FirmwareOtaService { get; set; }
        #endregion
    }
}
