using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrareNex
{
    /// <summary>
    /// A button drawn as an image: <see cref="NormalImage"/>, or <see cref="PressedImage"/> while it is
    /// pressed. Both are image URIs, as the language dictionaries give them.
    /// </summary>
    public class ImageButton : Button
    {
        readonly Image _image = new Image();
        string _normalImage;
        string _pressedImage;

        public ImageButton()
        {
            // A transparent background under the image, so the button takes clicks over its whole area.
            var background = new FrameworkElementFactory(typeof(Border));
            background.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            background.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(ImageButton)) { VisualTree = background };
            Content = _image;
        }

        public string NormalImage
        {
            get { return _normalImage; }
            set
            {
                _normalImage = value;
                ShowImage();
            }
        }

        public string PressedImage
        {
            get { return _pressedImage; }
            set
            {
                _pressedImage = value;
                ShowImage();
            }
        }

        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);
            ShowImage();
        }

        private void ShowImage()
        {
            var path = IsPressed ? PressedImage : NormalImage;
            _image.Source = string.IsNullOrEmpty(path) ? null : new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
        }
    }
}
