/*
 * Shows the second-level error tip: the error text and a wrapping notice in the tips grid, plus a
 * re-enhance button in the toolbar next to the exit button. Pressing it, by mouse or pen, reports
 * ie_rescan and fits the camera brush back to its slide. It then restarts ImageEnhanceService with
 * its current image types.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Localization;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    /// 二级错误动效
    /// </summary>
    internal class SecondErrorAnimationAdorner : ImageEnhanceTextTipsAnimationAdorner
    {
        public SecondErrorAnimationAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            // Uses the same scaling as the exit button, 1.5 from a 3000-unit window width, so the
            // two buttons match in size.
            double scale = (Application.Current.MainWindow.ActualWidth >= 3000) ? 1.5 : 1;
            //处理按钮（直接复制这个按钮的样式并自定义宽度高度及字号）
            Button reEnhanceButton = new Button
            {
                Width = 144 * scale,
                Height = 60 * scale,
                Content = Lang.Get("Lang.ImageEnhance.SecondErrorNotice1")??"",
                FontSize = 20 * scale,
                Style = Application.Current.FindResource("Style.SimpleDisplayToolbarButton") as Style
            };
            reEnhanceButton.Click += (sender, args) =>
            {
                ImageEnhanceAgain();
            };
            // Pen input is handled here, so the promoted mouse input does not also raise Click.
            reEnhanceButton.StylusDown += (sender, args) =>
            {
                args.Handled = true;
                ImageEnhanceAgain();
            };
            // The button goes through InsertToolButton so it gets the same bordered background as
            // the exit button.
            EnhanceToolbar.InsertToolButton(Toolbar, reEnhanceButton, 0);

            TotalTime = 1.5;
            TipsTextBlock.Text = Lang.Get("Lang.ImageEnhance.SecondErrorNotice2")??"";
            TipsTextBlock.VerticalAlignment = VerticalAlignment.Top;
            // The error text is 93 units from the top and the second notice 169, both top-aligned.
            TipsTextBlock.Margin = new Thickness(0, 93, 0, 0);

            TextBlock textBlock = new TextBlock
            {
                Text = Lang.Get("Lang.ImageEnhance.PrepareSearchNotice2")??"",
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 36,
                Foreground = Brushes.White,
                Margin = new Thickness(0, 169, 0, 0),
                TextWrapping = TextWrapping.Wrap
            };
            

            Grid.Children.Add(textBlock);
        }

        /// <summary>
        /// 重新在二级错误时点击“重新识别”
        /// </summary>
        private static void ImageEnhanceAgain()
        {
            // The event is reported once per press, whether by mouse or pen.
            EC.EventReporter.ReportEvent("ie_rescan");

            
            //先找到当前相机,倾斜校正到原先的位置
            IBoard board = EC.BoardApi.Board;
            TransformSlide cameraSlide = board.GetCameraSlide();
            CameraVisualBrush cameraVisualBrush =
                VisualHelper.FindVisualDescendant<CameraVisualBrush>(cameraSlide);
            // Adapting runs before Start, so enhance restarts on the re-fitted camera view.
            cameraSlide.MakeElementAdaptToSlide(cameraVisualBrush);


            //再重新开始增强
            EC.ImageEnhanceService.Start(EC.ImageEnhanceService.CurrentEnhanceImageTypes);
        }
    }
}
