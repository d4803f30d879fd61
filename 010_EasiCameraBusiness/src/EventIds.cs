/*
 * Defines the string identifiers for usage and diagnostic events. The values are grouped by a
 * short prefix such as tb_, adj_, hw_, ie_ or Slidebar_. Other code in this document passes the
 * same text as literals, for example "setting_switchCamera" and "adj_defaultResolution" in
 * CameraService and "app_launch" in MyouService, so changing a value here does not change those
 * calls. Because the members are const, their values are copied into any assembly that compiles
 * against them, and such callers keep the old text until they are rebuilt.
 */
namespace EasiCamera.Business
{
    /// <summary>
    /// Holds only public constant strings, so the class has no state and needs no initialization.
    /// Where a member name and its value differ, code that matches on event text must use the
    /// value, not the member name.
    /// </summary>
    public static class EventIds
    {
        /// <summary>
        /// Letter case in the values is not uniform: these two start with app_, while the launch
        /// and live variants below start with App_. Any grouping or filter by prefix has to handle
        /// both spellings.
        /// </summary>
        public const string AppLaunch = "app_launch";

        public const string AppClose = "app_close";

        /// <summary>
        /// The four launch variants differ only in the suffix after App_launch_. The App_Live_ ids
        /// further down use the same four suffixes.
        /// </summary>
        public const string AppLaunchEN5 = "App_launch_EN5";

        public const string AppLaunchEN3 = "App_launch_EN3";

        public const string AppLaunchEN3C = "App_launch_EN3C";

        public const string AppLaunchDesktop = "App_launch_Desktop";

        /// <summary>
        /// Shares the app_ prefix with the launch and close ids but uses a mixed-case word after
        /// it.
        /// </summary>
        public const string AppLiveTime = "app_AppLiveTime";

        public const string AppLiveEN3 = "App_Live_EN3";

        public const string AppLiveEN5 = "App_Live_EN5";

        public const string AppLiveEN3C = "App_Live_EN3C";

        public const string AppLiveDesktop = "App_Live_Desktop";

        /// <summary>
        /// The value is spelled differently from the member name, so text matching must use the
        /// value.
        /// </summary>
        public const string AppOpenIndependence = "app_OpenIndependece";

        public const string AppOpenFromExternal = "app_OpenFromExternal";

        public const string AppHeavyUser = "app_HeavyUser";

        /// <summary>
        /// Toolbar ids use the tb_ prefix. The two setting panel values end in Penel, not in the
        /// member's Panel.
        /// </summary>
        public const string ToolbarMenu = "tb_menu";

        public const string ToolbarMinimize = "tb_minimize";

        public const string ToolbarCaptureImage = "tb_captureImage";

        public const string ToolbarTimeLapsePhotoCapture = "tb_timeLapsePhotoCapture";

        public const string ToolbarRoamMode = "tb_roamMode";

        public const string ToolbarPenMode = "tb_penMode";

        public const string ToolbarEraserMode = "tb_eraserMode";

        public const string ToolbarUndo = "tb_Undo";

        public const string ToolbarSettingPanel = "tb_settingPenel";

        public const string ToolbarPictureSettingPanel = "tb_adjustPenel";

        public const string Toolbar2ClickColorPanel = "tb_2ClickColorPopup";

        public const string Toolbar2ClickEraserPopup = "tb_2ClickEraserPopup";

        /// <summary>
        /// The ps_ prefix also covers Eraser2ClearInk below.
        /// </summary>
        public const string PenThicknessSetting = "ps_thickness";

        public const string PenColorSetting = "ps_color";

        public const string Eraser2ClearInk = "ps_Eraser2ClearInk";

        public const string ToolbarHoldColorPopup = "tb_holdColorPopup";

        public const string ToolbarHoldEraserPopup = "tb_holdEraserPopup";

        public const string ToolbarHoldUndo = "tb_holdUndo";

        public const string ToolbarExportToEasiNote = "tb_exportToEasiNote";

        public const string ToolbarStartEasiVke = "tb_startEasiVke";

        public const string ToolbarContrastView = "tb_contrastView";

        public const string ToolbarContrastViewExit = "tb_contrastViewExit";

        public const string ToolbarLight = "tb_light";

        /// <summary>
        /// ToolbarReturn reports nt_ModeSwitch, the only value with the nt_ prefix, so it falls
        /// outside any tb_ grouping.
        /// </summary>
        public const string ToolbarReturn = "nt_ModeSwitch";

        public const string ToolbarMutipleClickUndoNotice = "tb_MutipleClickUndo";

        public const string MainMenuFeedback = "mm_feedback";

        public const string MainMenuAbout = "mm_about";

        public const string MainMenuExit = "mm_exit";

        /// <summary>
        /// These adjust ids use adj_. The values of the two rotate quality choices drop the Rotate
        /// part of the member name.
        /// </summary>
        public const string AdjustRotateClockwise = "adj_rotateClockwise";

        public const string AdjustRotateCounterClockwise = "adj_rotateCounterClockwise";

        public const string AdjustRotateFluencyFirst = "adj_fluencyFirst";

        public const string AdjustRotateHighQualityFirst = "adj_highQualityFirst";

        public const string AdjustLightnessPlus = "adj_lightnessPlus";

        public const string AdjustLightnessMinus = "adj_lightnessMinus";

        public const string AdjustLightnessAuto = "adj_lightnessAuto";

        /// <summary>
        /// Device menu ids use device_, with a capital letter after the underscore.
        /// </summary>
        public const string DeviceMenuLockFocus = "device_LockFocus";
        
        public const string DeviceMenuAutoFocus = "device_AutoFocus";

        public const string AdjustTextMode = "adj_textMode";

        public const string AdjustDynamicMode = "adj_dynamicMode";

        public const string AdjustImageModeFromText = "adj_imageModeFromText";

        public const string AdjustImageModeFromDynamic = "adj_imageModeFromDynamic";

        public const string AdjustResolutionChanged = "adj_resolutionChanged";

        public const string AdjustDefaultResolution = "adj_defaultResolution";

        /// <summary>
        /// AdjustResetToUniform reports adj_stretchView; after the adj_ prefix, the value shares no
        /// word with the member name.
        /// </summary>
        public const string AdjustResetToUniform = "adj_stretchView";

        public const string AdjustZoomIn = "adj_zoomIn";

        public const string AdjustZoomOut = "adj_zoomOut";

        /// <summary>
        /// The lock and unlock frame members carry the Adjust name but report with the tb_ toolbar
        /// prefix.
        /// </summary>
        public const string AdjustLockFrame = "tb_lockFrame";

        public const string AdjustUnlockFrame = "tb_unlockFrame";

        public const string SettingSwitchCamera = "setting_switchCamera";

        /// <summary>
        /// Hardware ids use hw_.
        /// </summary>
        public const string HardwareCaptureImage = "hw_captureImage";

        public const string HardwareRotateCounterClockwise = "hw_rotateCounterClockwise";

        public const string HardwareBoot = "hw_boot";

        public const string HardwareZoomIn = "hw_zoomIn";

        public const string HardwareZoomOut = "hw_zoomOut";

        /// <summary>
        /// Image enhance ids use ie_. The last five put a capitalised word right after the prefix.
        /// </summary>
        public const string ImageEnhanceRescan = "ie_rescan";

        public const string ImageEnhanceExitImageEnhance = "ie_exitImageEnhance";

        public const string ImageEnhanceEnter = "ie_enter";

        public const string ImageEnhanceIndentifyBorder = "ie_indentifyBorder";

        public const string ImageCanEnhance = "ie_canEnhance";

        public const string ImageEnhanceProgressMoreThan10S = "ie_progressMoreThan10S";

        public const string ImageEnhanceSucessEnhance = "ie_sucessEnhance";

        public const string ImageEnhanceTotalTime = "ie_TotalTime";

        public const string ImageEnhancePhotoMode = "ie_PhotoMode";

        public const string ImageEnhancePaperMode = "ie_PaperMode";

        public const string ImageEnhanceCountOfOperated = "ie_CountOfOperated";

        public const string ImageEnhanceCountOfNoneOperated = "ie_CountOfNoneOperated";

        /// <summary>
        /// The Em_ ids carry a second segment, Update or Feedback, before the action.
        /// </summary>
        public const string EmAutoUpdateUpdateNow = "Em_Update_UpdateNow";

        public const string EmAutoUpdateConfirmUpdate = "Em_Update_ConfirmUpdate";

        public const string EmAutoUpdateCancelUpdate = "Em_Update_CancelUpdate";

        public const string EmFeedbackUploadPicture = "Em_Feedback_UploadPicture";

        public const string EmFeedbackSubmit = "Em_Feedback_Submit";

        /// <summary>
        /// Output and import ids use the ImageOutput_ and ImageImport_ prefixes.
        /// </summary>
        public const string ImageOutputCount = "ImageOutput_Count";

        public const string ImageOutputNewDirectoryDriver = "ImageOutput_NewDirectoryDriver";

        public const string ImageOutputTargetDriver = "ImageOutput_TargetDriver";

        public const string ImageOutputFailCount = "ImageOutput_FailCount";

        public const string ImageImportCount = "ImageImport_Count";

        public const string ImageImportImageSize = "ImageImport_ImageSize";

        public const string ImageImportSourceDriver = "ImageImport_SourceDriver";

        /// <summary>
        /// Slide bar ids use Slidebar_. For cancel and confirm actions the value puts the verb
        /// first, as in CancelInsert for SlidebarInsertCancel.
        /// </summary>
        public const string SlidebarShow = "Slidebar_Show";

        public const string SlidebarHide = "Slidebar_Hide";

        public const string SlidebarInsertCancel = "Slidebar_CancelInsert";

        public const string SlidebarSaveCancel = "Slidebar_CancelSave";

        public const string SlidebarSaveConfirm = "Slidebar_ConfirmSave";

        public const string SlidebarBackToCamera = "Slidebar_BackToCamera";

        public const string SlidebarSave = "Slidebar_Save";

        public const string SlidebarInsertToEn = "Slidebar_InsertToEn";

        public const string SlidebarShowPicture = "Slidebar_ShowPicture";

        public const string SlidebarImport = "Slidebar_Import";

        /// <summary>
        /// The environment check values put the subject first and the action second, the reverse of
        /// the member names.
        /// </summary>
        public const string StartEnviromentCheck = "EnviromentCheck_Start";

        public const string CancelEnviromentCheck = "EnviromentCheck_Cancel";

        /// <summary>
        /// Reports with a VelsatecLink_ prefix that the member name does not carry.
        /// </summary>
        public const string ImageCountOfLinkUpload = "VelsatecLink_ImageCountOfUpload";

        /// <summary>
        /// The TimeLapsePhotoCapture_ values end in the interval or in Exit.
        /// </summary>
        public const string TimeLapsePhotoCapture5Sec = "TimeLapsePhotoCapture_5Sec";

        public const string TimeLapsePhotoCapture10Sec = "TimeLapsePhotoCapture_10Sec";

        public const string TimeLapsePhotoCaptureExit = "TimeLapsePhotoCapture_Exit";

        /// <summary>
        /// QR code values use QrCode or QrCodeShareButton before the underscore.
        /// QrCodeImageShareCount and QrCodeRequestTimeSpan report CountToShare and RequestCostTime.
        /// </summary>
        public const string QrCodeShareButtonClick = "QrCodeShareButton_Click";

        public const string QrCodeCreateFail = "QrCode_CreateFail";

        public const string QrCodeZoomIn = "QrCode_ZoomIn";

        public const string QrCodeZoomOut = "QrCode_ZoomOut";

        public const string QrCodeImageShareCount = "QrCode_CountToShare";

        public const string QrCodeRequestTimeSpan = "QrCode_RequestCostTime";

        /// <summary>
        /// This is the only value written with an underscore between every word.
        /// </summary>
        public const string GetCorrectResultElementError = "Get_Correct_Result_Element_Error";
    }
}
