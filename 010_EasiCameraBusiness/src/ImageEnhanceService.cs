/*
 * Owns the view model shared by the enhancement classes and starts or stops the detection cycle.
 * The constructor registers that view model in the composition container, where each worker and
 * the full-enhance path read it back. Start records the requested types, sets PrepareSearch and
 * hands the types to a processor that is kept across Start calls until Stop discards it.
 * ImageFullEnhance is a separate path: it saves the input image, rotated to match an SC07 camera's
 * slide angle, into the temp snapshot file and runs whole-image enhancement on it.
 */
using System.Drawing;
using System.IO;
using EasiCamera.Util;
using EasiCamera.Helpers;
using Tracer = Sytazo.IO.Log;

namespace EasiCamera.Business
{
    public class ImageEnhanceService : IImageEnhanceService
    {
        /// <summary>
        /// Read only when a processor is created, so a change takes effect on the first Start after
        /// a Stop.
        /// </summary>
        public int DetectInterval { get; set; } // 侦测间隔毫秒
        public int DetectTolerance { get; set; } // 静态判断误差像素
        public EnhanceImageType CurrentEnhanceImageTypes { get; private set; }
        public bool IsEnhanceRunning { get; private set; } // 是否正在运行

        private readonly ImageDiscernViewModel _viewModel;
        /// <summary>
        /// Same temp file names the worker uses, so a full enhance overwrites the worker's snapshot
        /// and paper output.
        /// </summary>
        private readonly string ImageSavePath;
        private readonly string EnhancePaperImageSavePath;

        private ImageEnhanceProcessor _currentProcessor; // 当前工作流调度器

        public ImageEnhanceService()
        {
            // Defaults: 200 ms between detection frames and 80 px of allowed centre movement
            // between frames.
            DetectInterval = 200;
            DetectTolerance = 80;
            ImageSavePath = Path.Combine(Path.GetTempPath(), "SnapImage.jpg");
            EnhancePaperImageSavePath = Path.Combine(Path.GetTempPath(), "EnhancePaperImage.jpg");
            _viewModel = new ImageDiscernViewModel();
            Sytazo.Composition.Container.Current.Set<ImageDiscernViewModel>(_viewModel);
        }

        /// <summary>
        /// Runs only while the status is SecondError, that is, after automatic detection has timed out.
        /// </summary>
        public void ImageFullEnhance(string inputImagePath)
        {
            Tracer.Info("[ImageEnhance]Prepare to full image enhance, file path " + inputImagePath);
			// A missing input file returns without logging the status message below.
			if (File.Exists(inputImagePath))
            {
                Sytazo.Composition.Container container = Sytazo.Composition.Container.Current;
                var imageDiscernViewModel = container.Get<ImageDiscernViewModel>();
                if (imageDiscernViewModel != null && imageDiscernViewModel.CurrentStatus == ImageDiscernStatus.SecondError)
                {
                    RotateFlipType rotateFlip = RotateFlipType.RotateNoneFlipNone;
                    // Rotation is applied only for the SC07 camera type; every other camera keeps
                    // the image as it is.
                    if (EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC07))
                    {
                        // The angle is cast to int, shifted by 36000 to stay positive and reduced
                        // modulo 360, e.g. -90 becomes 35910 % 360 = 270. Each case maps to the
                        // complementary rotation (90 to 270, 270 to 90), so slide angle plus image
                        // rotation makes a full turn; any other angle gets no rotation.
                        switch ((int)((EC.BoardApi.CurrentSlide as TransformSlide).RotateAngle + 36000) % 360)
                        {
                            case 90:
                                rotateFlip = RotateFlipType.Rotate270FlipNone;
                                break;
                            case 180:
                                rotateFlip = RotateFlipType.Rotate180FlipNone;
                                break;
                            case 270:
                                rotateFlip = RotateFlipType.Rotate90FlipNone;
                                break;
                            case 0:
                            default:
                                rotateFlip = RotateFlipType.RotateNoneFlipNone;
                                break;
                        }
                    }
                    // The rotated copy goes to ImageSavePath, and both enhancements below read
                    // that copy, not the original input.
                    ImageHelper.SaveBitmapSourceAsJpg(ImageHelper.BitmapImageFromFile(inputImagePath),
                        rotateFlip, ImageSavePath);
                    ImageEnhanceHelper.ImageFullEnhance(ImageSavePath, EnhancePaperImageSavePath,EnhanceType.PrintPaper);
                    ImageEnhanceHelper.ImageFullEnhance(ImageSavePath, EnhancePaperImageSavePath,EnhanceType.ColorPhoto);
                }
                else
                {
                    Tracer.Info("[ImageEnhance]Incorrect status to full image enhance, current status is " + imageDiscernViewModel?.CurrentStatus);
                }
            }
        }

        public void Start(EnhanceImageType types)
        {
            CurrentEnhanceImageTypes = types;
            // None is still stored in CurrentEnhanceImageTypes, but the running flag, status and
            // processor stay unchanged.
            if (CurrentEnhanceImageTypes == EnhanceImageType.None)
            {
                Tracer.Info("[ImageEnhance]No specific enhance iamge type.----------");
                return;
            }
            IsEnhanceRunning = true;
            // Set synchronously on the caller's thread before the processor starts, so
            // PrepareSearch is shown before any worker status.
            _viewModel.SetImageEnhanceStatus(ImageDiscernStatus.PrepareSearch);

            // A processor survives repeated Start calls; its Start cancels the previous worker, so
            // one worker runs at a time.
            if (_currentProcessor == null)
            {
                Tracer.Info("[ImageEnhance]Start new processor and begin to paper detect.**************");
                _currentProcessor = new ImageEnhanceProcessor(DetectInterval, DetectTolerance, _viewModel);
            }
            else
            {
                Tracer.Info("[ImageEnhance]Restart processor and begin to paper detect.##************");
            }
            _currentProcessor.Start(types);
        }

        public void Stop()
        {
            IsEnhanceRunning = false;
            Tracer.Info("[ImageEnhance]Stop paper detect.**************");
            _currentProcessor?.Stop();
            // Dropping the processor matters: its token stays cancelled, so a reused one would
            // never issue the delayed Rescan.
            _currentProcessor = null;
        }
    }
}
