/*
 * Sets up a zoom slider whose range joins the board's scale-ratio span with the camera's maximum
 * zoom. Each time the control becomes visible, it recomputes MinValue, MaxValue and
 * MiddleRangeValue. It then rebinds ResolveScaleRatio two-way, through a converter, to the board's
 * ContentScale and the camera's CurrentZoomScale. Finally it makes this control the slider's
 * DataContext so the slider can read those values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EasiCamera.Business;
using EasiCamera.Control;
using EasiCamera.UI.Converters;
using Sytazo.Paint.Framework;

namespace EasiCamera.UI.Dispaly
{
    /// <summary>
    /// FocusSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class FocusSettingControl : UserControl
    {

        /// <summary>
        /// Combined scale value the slider works against; it is 0 until the multi-binding is
        /// attached.
        /// </summary>
        public static readonly DependencyProperty ResolveScaleRatioProperty =
        DependencyProperty.Register("ResolveScaleRatio", typeof(int), typeof(FocusSettingControl), new PropertyMetadata(0));

        public FocusSettingControl()
        {
            
            InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(FocusSettingControl_IsVisibleChanged);
            
        }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public int MiddleRangeValue { get; set; }

        /// <summary>
        /// 有效性改变时,一定要绑定当前分辨率
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FocusSettingControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Setup runs only on becoming visible; without a controller or camera it returns early
            // and leaves earlier values in place.
            if ((bool)e.NewValue == true)
            {
                // Full slider span used only to scale MiddleRangeValue.
                int sliderMaxVal = 300; 
                var ctrller = PictureOperateController.CurrentController as Sc07PictureOperateController;
                var cameraCtrl = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance;
                if (ctrller == null || cameraCtrl == null) return;
                this.MinValue = 100;
                // Example: MaxScaleRatio 4 over MinScaleRatio 1 gives 400, so MaxZoomScale 200
                // makes MaxValue 600.
                double ratioValue = ctrller.RegionCalculator.MaxScaleRatio / ctrller.RegionCalculator.MinScaleRatio * 100.0;
                this.MaxValue = (int)(ratioValue + (double)cameraCtrl.MaxZoomScale);
                // Two thirds of MaxZoomScale as a share of MaxValue, mapped onto 300: with 200 and
                // 600, 133.33 / 600 * 300 gives 66.
                this.MiddleRangeValue = (int)(((double)cameraCtrl.MaxZoomScale - (double)cameraCtrl.MaxZoomScale / 3.0) / (double)MaxValue * (double)sliderMaxVal);

                MultiBinding mb = new MultiBinding();
                mb.Converter = new ResolveScaleRatioConverter();
                // TwoWay hands changes to ResolveScaleRatio back to the converter for both
                // sources.
                mb.Mode = BindingMode.TwoWay;
                Binding bdg = new Binding("ContentScale");
                bdg.Source = EC.BoardApi.Board;
                mb.Bindings.Add(bdg);
                Binding binding = new Binding("CurrentZoomScale");
                binding.Source = cameraCtrl;
                mb.Bindings.Add(binding);
                // Attaching on every show replaces the previous MultiBinding, so it picks up the
                // current camera instance.
                BindingOperations.SetBinding(this, FocusSettingControl.ResolveScaleRatioProperty, mb);
                this.Slider.DataContext = this;
            }
            else
            {
                // Clears this control's own DataContext; the slider's DataContext set above is a
                // separate property.
                this.DataContext = null;
            }
        }

        public int ResolveScaleRatio
        {
            get { return (int)GetValue(ResolveScaleRatioProperty); }
            set { SetValue(ResolveScaleRatioProperty, value); }
        }
    }
}
