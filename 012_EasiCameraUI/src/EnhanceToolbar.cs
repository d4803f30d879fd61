/*
 * Builds the bottom-centred toolbar used by the image-enhance tips, holding one button that leaves
 * image enhance. Leaving switches the board back to the main-window module, tells
 * ImageDiscernViewModel from the composition container to exit, then reports the
 * ie_exitImageEnhance event. The AddToolButton and InsertToolButton extensions wrap each button in
 * a rounded border with the toolbar background before putting it into the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    static class EnhanceToolbar
    {
        internal static StackPanel CreateToolbar()
        {
            // Windows 3000 or more wide get a scale of 1.5, so the button becomes 216 by 90 with
            // font 30 instead of 144 by 60 with font 20.
            double scale = (Application.Current.MainWindow.ActualWidth >= 3000) ? 1.5 : 1;
            StackPanel toolbar = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 6),
                Orientation = Orientation.Horizontal
            };

            //退出增强按钮
            Button exitEnhanceButton = new Button
            {
                Width = 144 * scale,
                Height = 60 * scale,
                Content = Lang.Get("Lang.DisplayToolBar.ExitImageEnhance") ?? "",
                Style = Application.Current.FindResource("Style.SimpleDisplayToolbarButton") as Style,
                FontSize = 20 * scale
            };
            // Both Click and StylusDown are handled so pen input reacts at once. Pen input is
            // marked handled, so the promoted mouse input does not also raise Click.
            exitEnhanceButton.Click += (sender, args) => { ExitImageEnhance(); };
            exitEnhanceButton.StylusDown += (sender, args) => { args.Handled = true; ExitImageEnhance(); };
            toolbar.AddToolButton(exitEnhanceButton);

            return toolbar;

        }


        private static void ExitImageEnhance()
        {
            EC.BoardApi.CurrentFunctionModule = FunctionModule.MainWindow;

            var imageEnhanceViewModel = Sytazo.Composition.Container.Current.Get<ImageDiscernViewModel>();

            imageEnhanceViewModel.ExitImageEnhance();

            EC.EventReporter.ReportEvent("ie_exitImageEnhance");
        }
        internal static void AddToolButton(this StackPanel toolbar, Button toolButton)
        {
            // Passes the current child count as the position, which is the slot after every
            // existing button.
            InsertToolButton(toolbar, toolButton, toolbar.Children.Count);
        }
        internal static void InsertToolButton(this StackPanel toolbar, Button toolButton, int position)
        {
            // The border supplies the 12-unit side spacing and the rounded background. The button
            // sits inside it as its only child.
            var borderButton = new Border
            {
                Margin = new Thickness(12, 0, 12, 0),
                Background = Application.Current.FindResource("ToolBar.NormalBackgroundBrush") as SolidColorBrush,
                Child = toolButton,
                BorderThickness = new Thickness(0),
                BorderBrush = null,
                CornerRadius = new CornerRadius(4)
            };
            toolbar.Children.Add(borderButton);
        }
    }
}
