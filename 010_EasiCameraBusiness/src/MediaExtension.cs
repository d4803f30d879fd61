/*
 * Defines an attached ImageModel property that lets pictures and slides carry the image record
 * they were built from. SlideHelper sets it, and GetModel reads it back.
 */
using System.Windows;
using Sytazo.Paint.Images;

namespace EasiCamera.Business
{
    public static class MediaExtension
    {
        public static readonly DependencyProperty ModelProperty=
            DependencyProperty.RegisterAttached("Model", typeof(ImageModel), typeof(Picture));

        public static ImageModel GetModel(this DependencyObject obj)
        {
            return (ImageModel)obj.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject obj, ImageModel value)
        {
            obj.SetValue(ModelProperty, value);
        }
    }
}
