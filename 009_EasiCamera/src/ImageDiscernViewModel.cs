/*
 * Drives image enhancement: entering it, tracking its status, choosing among result images and
 * leaving it. EnterImageEnhance subscribes to camera switches, switches the board module to
 * ImageEnhance, hides ink, seeds four default corner KeyPoints, starts EC.ImageEnhanceService, and
 * raises EnteredImageEnhance. ExitImageEnhance undoes the subscription and module change, and it
 * also runs automatically when the camera switches while enhancement is running.
 * SetImageEnhanceStatus records the status and clears earlier results when a new search is being
 * prepared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace EasiCamera {
    public class ImageDiscernViewModel : INotifyPropertyChanged
    {
        public event EventHandler<ValueChangeEventArgs<ImageDiscernStatus>> ImageDiscernStatusSwitched;
        public event EventHandler EnteredImageEnhance;
        public event EventHandler ExitedImageEnhance;


        private ImageDiscernStatus _currentStatus;

        public List<EnhanceImageInfo> TempImageEnhanceResults { get; set; }

        public string ToEhanceImagePath { get; set; }

        public ImageDiscernViewModel()
        {
            TempImageEnhanceResults = new List<EnhanceImageInfo>();
        }
        public ImageDiscernStatus CurrentStatus => _currentStatus;


        /// <summary>
        /// Switching cameras while enhancement is running ends enhancement through the normal exit
        /// path.
        /// </summary>
        private void CameraApi_CameraSwitched(object sender, ValueChangeEventArgs<CameraInfo> e)
        {
            if (EC.ImageEnhanceService.IsEnhanceRunning)
            {
                ExitImageEnhance();
            }
        }

        /// <summary>
        /// 设置影像高光的当前状态
        /// </summary>
        public void SetImageEnhanceStatus(ImageDiscernStatus status)
        {
            // The old status is captured before overwriting so the event can report both values.
            var oldStatus = _currentStatus;
            _currentStatus = status;

            if (status == ImageDiscernStatus.PrepareSearch)
            {
                Log.Info($"Coming status is {status}, clear enhance result.");

                // Entering PrepareSearch discards results from the previous search.
                TempImageEnhanceResults?.Clear();
            }

            ImageDiscernStatusSwitched?.Invoke(this, new ValueChangeEventArgs<ImageDiscernStatus>(oldStatus, status));
        }

        /// <summary>
        /// 进入影像色彩增强
        /// </summary>
        public void EnterImageEnhance(EnhanceImageType types)
        {
            // Removing the handler before adding it keeps repeated entries from subscribing more
            // than once.
            EC.CameraApi.CameraSwitched -= CameraApi_CameraSwitched;
            EC.CameraApi.CameraSwitched += CameraApi_CameraSwitched;

            ECCommands.ExecuteCommand(ECCommands.UnFreezeCamera);

            EC.BoardApi.CurrentFunctionModule = FunctionModule.ImageEnhance;
            // Ink on the current slide is collapsed, not removed, while enhancement is active.
            EC.BoardApi.CurrentSlide.Elements.OfType<Ink>().ForEach(x => x.Visibility = Visibility.Collapsed);


            //默认EasiCamera视频页面显示的左上右下的角
            double percent = 0.15;
            var preview = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.Camera;
            // Each corner is inset 15% from the preview's edges. For a 1000×600 preview the points
            // are (150,90), (850,90), (850,510) and (150,510), clockwise from top-left.
            KeyPoints = new ObservableCollection<Point>
            {
                new Point(preview.ActualWidth * percent, preview.ActualHeight * percent),//左上
                new Point(preview.ActualWidth * (1 - percent), preview.ActualHeight * percent),//右上
                new Point(preview.ActualWidth * (1 - percent), preview.ActualHeight * (1 - percent)),//右下
                new Point(preview.ActualWidth * percent, preview.ActualHeight * (1 - percent)),//左下
            };

            EC.ImageEnhanceService.Start(types);

            EnteredImageEnhance?.Invoke(this, new System.EventArgs());

        }

        /// <summary>
        /// 退出色彩增强
        /// </summary>
        public void ExitImageEnhance()
        {
            // The handler is always detached, but the module is reset only if ImageEnhance is
            // still the current one, so another module chosen meanwhile is left alone.
            EC.CameraApi.CameraSwitched -= CameraApi_CameraSwitched;
            if (EC.BoardApi.CurrentFunctionModule == FunctionModule.ImageEnhance)
            {
                EC.BoardApi.CurrentFunctionModule = FunctionModule.MainWindow;
            }

            // ExitedImageEnhance is raised only when the service was actually running and has been
            // stopped.
            if (EC.ImageEnhanceService.IsEnhanceRunning)
            {
                EC.ImageEnhanceService.Stop();
                ExitedImageEnhance?.Invoke(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// 选中某张影像增强结果图
        /// </summary>
        public bool SetIsChoose(int index)
        {

            // An index at or past Count is logged and returns false without changing the current
            // selection.
            if (index >= TempImageEnhanceResults.Count)
            {
                Sytazo.IO.Log.Info(new ArgumentOutOfRangeException(
                    $"index {index} " + $"is greater than enhanceImageInfos.Count {TempImageEnhanceResults.Count}"));
                return false;
            }

            // Clearing every flag first leaves exactly one result chosen.
            foreach (var enhanceImageInfo in TempImageEnhanceResults)
            {
                enhanceImageInfo.IsChoosed = false;
            }
            TempImageEnhanceResults[index].IsChoosed = true;
            return true;
        }



        private ObservableCollection<Point> _keyPoints;
         /// <summary>
         /// Every assignment raises PropertyChanged, even when the same collection is set again.
         /// </summary>
         public ObservableCollection<Point> KeyPoints {
            get => _keyPoints;
            set {
                _keyPoints = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KeyPoints)));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
     public class EnhanceImageInfo {
        public EnhanceImageInfo(EnhanceType imageType)
        {
            EnhanceImageType = imageType;
        }
        public EnhanceType EnhanceImageType { get; }
        public string FilePath { get; set; }
        public bool IsChoosed { get; internal set; }
    }
}
