/*
 * Chooses the touch-operation type for the board from the current slide and camera. Each type sets
 * its own mode switcher, default pen mode, gesture mode and picture controller. The static
 * constructor subscribes to slide, camera and app-type events the first time the class is used, so
 * the EC board, camera and config objects must exist before that. Each of those events works out
 * the type again through RetrieveCurrentSlideOperationType and applies it through
 * SwitchSlideOperation. Other code can save the pen mode for each type in CacheModes and restore
 * it later.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;

namespace EasiCamera.Business
{
    /// <summary>
    /// 触屏操作管理类, 提供Normal/ContrastView/Sc07等操作类状态的切换
    /// </summary>
    public static class SlideOperationManager
    {
        static SlideOperationManager()
        {
            EC.BoardApi.CurrentSlideChanged += BoardApi_CurrentSlideChanged;
            EC.BoardApi.CurrentSlideChanging += BoardApiOnCurrentSlideChanging;
            EC.CameraApi.CameraSwitched += CameraApi_CameraSwitched;
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;
        }

        private static void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            SlideOperationManager.SwitchSlideOperation(RetrieveCurrentSlideOperationType());
        }

        private static void CameraApi_CameraSwitched(object sender, ValueChangeEventArgs<CameraInfo> e)
        {
            // Camera switches matter only while the camera slide is shown, since the chosen type
            // depends on the camera only there.
            if (EC.BoardApi.CurrentSlide.Equals(EC.BoardApi.Board.GetCameraSlide()))
            {
                SlideOperationManager.SwitchSlideOperation(RetrieveCurrentSlideOperationType());
            }
        }

        private static void BoardApi_CurrentSlideChanged(object sender, CurrentSlideChangeEventArgs e)
        {
            SlideOperationManager.SwitchSlideOperation(RetrieveCurrentSlideOperationType());
        }

        private static void BoardApiOnCurrentSlideChanging(object sender, CurrentSlideChangeEventArgs e)
        {
            // Runs before the change, so LastSlideIndex holds the index of the slide being left.
            LastSlideIndex = EC.BoardApi.CurrentSlideIndex;
        }

        #region 公共属性
        /// <summary>
        /// 当前触屏的操作类型
        /// </summary>
        public static SlideOperationType CurrentSlideOperationType { get; private set; }

        /// <summary>
        /// Holds at most one saved mode per operation type; a new stash replaces the old one.
        /// </summary>
        private static readonly Dictionary<SlideOperationType, Mode> CacheModes = new Dictionary<SlideOperationType, Mode>();

        /// <summary>
        /// 最近一次的Slide索引
        /// </summary>
        public static int LastSlideIndex { get; private set; }

        #endregion

        #region 公共方法

        /// <summary>
        /// 存储当前操作类型下的老笔型
        /// </summary>
        public static void StashOldModeForCurrentOperationType()
        {
            CacheModes[CurrentSlideOperationType] = EC.BoardApi.CurrentMode;
        }

        /// <summary>
        /// 根据当前操作类型，弹出缓存的老笔型
        /// </summary>
        public static void PopCacheOldModeForCurrentOperationType()
        {
            // Pop restores the saved mode and removes it, while
            // ApplyCacheModeForCurrentOperationType restores it but keeps it for later. Both do
            // nothing when no mode is saved for the current type.
            if (CacheModes.ContainsKey(CurrentSlideOperationType))
            {
                Modes.SwitchMode(CacheModes[CurrentSlideOperationType]);
                CacheModes.Remove(CurrentSlideOperationType);
            }
        }

        /// <summary>
        /// 应用当前操作模式的笔型
        /// </summary>
        public static void ApplyCacheModeForCurrentOperationType()
        {
            if (CacheModes.ContainsKey(CurrentSlideOperationType))
            {
                Modes.SwitchMode(CacheModes[CurrentSlideOperationType]);
            }
        }

        /// <summary>
        /// 切换当前操作模式
        /// </summary>
        /// <param name="operationType"></param>
        public static void SwitchSlideOperation(SlideOperationType operationType)
        {
            // Asking for the type that is already current does nothing, so the mode and controller
            // are not reset.
            if (operationType == CurrentSlideOperationType)
                return;
            CurrentSlideOperationType = operationType;

            switch (operationType)
            {
                // Normal is the only type that switches to roam mode; every other type switches to
                // NoMode.
                case SlideOperationType.Normal:
                    Modes.ChangeModeSwitcher(Modes.NormalModeSwitcher);
                    Modes.SwitchMode(Modes.RoamMode);
                    GestureModeController.SwitchGestureMode(GestureModeType.Normal);
                    PictureOperateController.SwitchController(PictureOperateController.NormalServiceControllerTag
                       , EC.BoardApi.Board);

                    break;

                case SlideOperationType.ContrastView:
                    Modes.ChangeModeSwitcher(Modes.ContrastViewModeSwitcher);
                    Modes.SwitchMode(Modes.NoMode);
                    GestureModeController.SwitchGestureMode(GestureModeType.Normal);
                    // Contrast view runs its picture controller on the contrast list box; every
                    // other type uses the board.
                    PictureOperateController.SwitchController(PictureOperateController.ContrastViewServiceControllerTag
                        , EC.ContrastViewService.ContrastListBox);
                    break;

                case SlideOperationType.Sc07:
                    // The Sc07 case leaves the gesture mode unchanged, unlike every other case.
                    Modes.ChangeModeSwitcher(Modes.Sc07ModeSwitcher);
                    Modes.SwitchMode(Modes.NoMode);
                    PictureOperateController.SwitchController(PictureOperateController.Sc07ControllerTag
                        , EC.BoardApi.Board);
                    break;

                case SlideOperationType.ImageEnhance:
                    Modes.ChangeModeSwitcher(Modes.NormalModeSwitcher);
                    Modes.SwitchMode(Modes.NoMode);
                    GestureModeController.SwitchGestureMode(GestureModeType.Normal);
                    PictureOperateController.SwitchController(PictureOperateController.NormalServiceControllerTag
                       , EC.BoardApi.Board);

                    break;

                case SlideOperationType.TimeLapsePhotoCaptured:
                    {
                        Modes.ChangeModeSwitcher(Modes.NormalModeSwitcher);
                        Modes.SwitchMode(Modes.NoMode);
                        GestureModeController.SwitchGestureMode(GestureModeType.Normal);
                        PictureOperateController.SwitchController(PictureOperateController.NormalServiceControllerTag
                           , EC.BoardApi.Board);

                        break;
                    }
            }
        }

        /// <summary>
        /// 梳理出当前的操作类型
        /// </summary>
        /// <returns></returns>
        public static SlideOperationType RetrieveCurrentSlideOperationType()
        {
            // A camera slide showing an SC07 camera gives Sc07, and any other camera slide gives
            // Normal. A non-camera slide at index 1 gives ContrastView, and anything else gives
            // Normal. ImageEnhance and TimeLapsePhotoCaptured are never returned, so those types
            // come only from direct calls to SwitchSlideOperation.
            var operationType = SlideOperationType.Normal;
            if (EC.BoardApi.CurrentSlide.Equals(EC.BoardApi.Board.GetCameraSlide()))
            {
                var currentCameraInfo = EC.CameraApi.DeviceViewModel.MainPreViewElement?.Camera;
                if (currentCameraInfo != null && currentCameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.SC07))
                {
                    operationType = SlideOperationType.Sc07;
                }
            }
            else if (EC.BoardApi.CurrentSlideIndex == 1)
            {
                operationType = SlideOperationType.ContrastView;
            }
            return operationType;
        }
        #endregion
    }
}
