/*
 * Builds and inserts board slides for pictures, videos and wireless camera feeds, and turns slides
 * into numbered list items. The slide builders create a TransformSlide sized to the board's slide
 * size, add one element, and pass it to EC.BoardApi.InsertSlide. Pictures and videos also register
 * an ImageModel in the images view model and tag the element or slide with it through
 * MediaExtension. Camera slides are tagged with their Ip through WirelessCameraExtension and take
 * their rotation from the matching entry in the device view model's camera list. Several insert
 * methods run their work through the UI dispatcher.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.IO;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Images;
using EasiCamera.Control;
using EasiCamera.Control.Elements_;

namespace EasiCamera.Business
{
    public static class SlideHelper
    {
        /// <summary>
        /// Created once per process; InsertPicture assigns it as the Level of every picture it
        /// adds.
        /// </summary>
        public static readonly Guid LevelId = Guid.NewGuid();

        public static Slide CreateTransformSlide(Element referenceElement, bool hasAnimation)
        {
            if (referenceElement == null)
            {
                throw new ArgumentNullException(nameof(referenceElement));
            }

            var transformSlide = new TransformSlide
            {
                Background = Brushes.Transparent,
                Width = EC.BoardApi.Board.SlideSize.Width,
                Height = EC.BoardApi.Board.SlideSize.Height
            };

            SlideItem.SetHasAnimation(transformSlide, hasAnimation);

            transformSlide.MakeElementAdaptToSlide(referenceElement);

            transformSlide.Add(referenceElement);

            return transformSlide;
        }

        public static void InsertPictureSlide(ImageModel imageInfo, bool hasAnimation)
        {
            if (imageInfo == null)
            {
                throw new ArgumentNullException(nameof(imageInfo));
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                // The model is registered first, then attached to both the picture and the slide
                // so that either can lead back to it through GetModel.
                EC.ImageApi.ImagesViewModel.Images.Add(imageInfo);
                var picture = new Picture(imageInfo.CompressImagePath);

                MediaExtension.SetModel(picture, imageInfo);

                var slide = CreateTransformSlide(picture, hasAnimation);
                MediaExtension.SetModel(slide, imageInfo);
                EC.BoardApi.InsertSlide(slide);
            });
        }
        
        /// <summary>
        /// Numbers slides for display after the three detail pages, also skipping any earlier
        /// slides that hold a wireless camera brush. Example: a slide at index 6, with one camera
        /// slide at index 4, gets 6 - 3 + 1 - 1 = 3. A slide missing from the list has index -1 and
        /// gets -3.
        /// </summary>
        public static SlideItem CreateSlideItem(Slide slide)
        {
            var index = EC.BoardApi.Slides.IndexOf(slide);
            //前三页为图片详情页
            var ignoreCount = 0;
            foreach (var item in EC.BoardApi.Slides)
            {
                //前三页为图片详情页
                var slideIndex = EC.BoardApi.Slides.IndexOf(item);
                // Only slides that lie between the detail pages and the target slide are counted.
                if (slideIndex < index && slideIndex >= 3)
                {
                    if (item.Elements.Any(e => e is WirelessCameraVisualBrush))
                    {
                        ignoreCount = ignoreCount + 1;
                    }
                }
            }

            var slideItem = new SlideItem
            {
                // 前三页为图片详情页
                Index = index - 3 + 1 - ignoreCount,
                Slide = slide,
                SlideBounds = new Rect(new Size(EC.BoardApi.Board.SlideSize.Width, EC.BoardApi.Board.SlideSize.Height))
            };
            // A video item takes its duration from the first Video element through a one-way
            // binding instead of a copied value.
            if (slide.Elements.OfType<Video>().Any())
            {
                var video = slide.Elements.OfType<Video>().First();
                slideItem.IsVideo = true;

                var bindingDuration = new Binding { Source = video, Mode = BindingMode.OneWay, Path = new PropertyPath("Duration") };
                slideItem.SetBinding(SlideItem.DurationProperty, bindingDuration);
            }
            return slideItem;
        }

        /// <summary>
        /// Adds a picture scaled to a height of 720, with its width keeping the aspect ratio of
        /// size, centered horizontally in a 1280-wide area. Example: size 1920 x 1080 gives a
        /// factor of 1.5, width 1280 and x 0; size 1000 x 1000 gives width 720 and x 280. Passing
        /// isAddToViewModel as false skips registering the model.
        /// </summary>
        public static void InsertPicture(this Slide slide, 
            ImageModel imageInfo, 
            Size size, 
            bool isAddToViewModel = true)
        {
            if (imageInfo == null)
            {
                throw new ArgumentNullException(nameof(imageInfo));
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (isAddToViewModel)
                {
                    EC.ImageApi.ImagesViewModel.Images.Add(imageInfo);
                }
                var picture = new Picture(imageInfo.CompressImagePath);
                picture.Level = (Level)LevelId;

                picture.Height = 720;
                picture.Width = size.Width / (size.Height / 720);
                picture.Location = new Point((1280 - picture.Width) / 2, 0);

                MediaExtension.SetModel(picture, imageInfo);

                slide.Add(picture);
                MediaExtension.SetModel(slide, imageInfo);
            });
        }

        /// <summary>
        /// Replaces a camera brush with one at a new resolution. The old brush is closed and
        /// removed, and a new one for the same Ip is added. On a TransformSlide the camera's stored
        /// rotation is reapplied, and the new brush is then refreshed to width by height.
        /// </summary>
        public static void InsertNewWirelessCamera(this Slide slide, WirelessCameraVisualBrush visualBrush, int width, int height)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                visualBrush.Close();
                if (slide.Elements.Contains(visualBrush))
                {
                    slide.Remove(visualBrush);
                }

                var newCameraVisualBrush = new WirelessCameraVisualBrush(
                    new WirelessCameraElement(visualBrush.Camera.Ip, width, height));

                slide.Add(newCameraVisualBrush);

                if (slide is TransformSlide transformSlide)
                {
                    var wirelessCameraInfo =
                        EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(w =>
                            w.Ip == visualBrush.Camera.Ip);
                    if (wirelessCameraInfo != null)
                    {
                        transformSlide.Rotate(wirelessCameraInfo.Rotation, false);
                        transformSlide.SetRotateAngle(wirelessCameraInfo.Rotation);
                    }
                }


                newCameraVisualBrush.Refresh(width,height);
            });
        }

        /// <summary>
        /// Returns false with slideIndex -1 when the camera is not in WirelessTeacherMode, and
        /// shows a mode tip. An unknown Ip also fails here, because a null info has a null Mode. On
        /// success, slideIndex is the slide count read before insertion.
        /// </summary>
        public static bool TryInsertWirelessCameraSlide(string ip, out int slideIndex)
        {
            try
            {
                var wirelessCameraInfo = EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(w => w.Ip == ip);
                if (wirelessCameraInfo?.Mode != CameraMode.WirelessTeacherMode)
                {
                    slideIndex = -1;
                    NotifyUtil.ShowChangeModeTip();
                    return false;
                }

                var transformSlide = new TransformSlide
                {
                    Background = Brushes.Transparent,
                    Width = EC.BoardApi.Board.SlideSize.Width,
                    Height = EC.BoardApi.Board.SlideSize.Height
                };
                slideIndex = EC.BoardApi.Slides.Count;

                var wirelessCameraVisualBrush = new WirelessCameraVisualBrush(
                    new WirelessCameraElement(ip, 3840, 2160));

                transformSlide.Add(wirelessCameraVisualBrush);
                transformSlide.Rotate(wirelessCameraInfo.Rotation, true);
                // Each later user rotation is added to the camera record, so slides built later
                // for the same Ip start from the accumulated angle.
                transformSlide.Rotated += (sender, angle) => { wirelessCameraInfo.Rotation += (int)angle; };

                EC.BoardApi.InsertSlide(transformSlide);

                WirelessCameraExtension.SetIp(transformSlide, ip); // 一定要在InsertSlide之后
                // Refresh uses the camera's reported resolution when both sides are non-zero, and
                // 3840 x 2160 otherwise.
                if (wirelessCameraInfo != null
                    && wirelessCameraInfo.CurrentResolution.Width != 0
                    && wirelessCameraInfo.CurrentResolution.Height != 0)
                {
                    wirelessCameraVisualBrush.Refresh((int)wirelessCameraInfo.CurrentResolution.Width,
                        (int)wirelessCameraInfo.CurrentResolution.Height);
                }
                else
                {
                    wirelessCameraVisualBrush.Refresh(3840, 2160);
                }
                EC.AppConfig.ConfigData.LastCamera = wirelessCameraInfo?.DisplayName;

                return true;
            }
            catch (Exception e)
            {
                slideIndex = -1;
                Log.Error("TryInsertMediaSlide Failed!", e);
                return false;
            }
        }

        /// <summary>
        /// The slide is inserted at once, but its ImageModel is created only when the video raises
        /// GetThumbnail, whose second argument is passed to ImageModel. Until then, GetModel on
        /// this slide returns null.
        /// </summary>
        public static void InsertVideoSlide(string filePath)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var video = new Video(filePath);
                var slide = CreateTransformSlide(video, true);

                EC.BoardApi.InsertSlide(slide);
                video.GetThumbnail += (sender, s) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var imageModel = new ImageModel(filePath, s, ImageOriginalSource.Video);
                        EC.ImageApi.ImagesViewModel.Images.Add(imageModel);
                        MediaExtension.SetModel(slide, imageModel);
                    });
                };
            });
        }

        /// <summary>
        /// Builds a camera slide without the mode check of TryInsertWirelessCameraSlide and without
        /// the dispatcher; index is the slide count before insertion. If the camera is listed, its
        /// stored rotation is applied before the brush is fitted to the slide.
        /// </summary>
        public static WirelessCameraVisualBrush InsertWirelessCameraVisualBrushSlide(string ip, out int index)
        {
            var transformSlide = new TransformSlide
            {
                Background = Brushes.Transparent,
                Width = EC.BoardApi.Board.SlideSize.Width,
                Height = EC.BoardApi.Board.SlideSize.Height
            };

            var visualBrush = new WirelessCameraVisualBrush(ip);
            transformSlide.Add(visualBrush);

            index = EC.BoardApi.Slides.Count; 
            EC.BoardApi.InsertSlide(transformSlide);
            
            WirelessCameraExtension.SetIp(transformSlide, ip);
            var info = EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(w => w.Ip == ip);
            if (info != null)
            {
                transformSlide.Rotate(info.Rotation, false);
            }

            transformSlide.MakeElementAdaptToSlide(visualBrush);

            return visualBrush;
        }
    }
}
