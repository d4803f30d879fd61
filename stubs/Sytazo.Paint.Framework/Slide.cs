// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws no ink.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// One page of the board, holding its elements and showing them, each at its own size in the
    /// middle of the slide.
    /// </summary>
    public class Slide : Control
    {
        private static readonly DependencyProperty SlideProperty =
            DependencyProperty.RegisterAttached("Slide", typeof(Slide), typeof(Slide));

        private readonly Grid _elementsPanel = new Grid();

        public Slide()
        {
            AddVisualChild(_elementsPanel);
            // Each element remembers the slide that holds it, for GetSlide.
            Elements.CollectionChanged += (sender, e) =>
            {
                foreach (Element element in e.OldItems ?? new Element[0])
                {
                    element.ClearValue(SlideProperty);
                    _elementsPanel.Children.Remove(element);
                }
                foreach (Element element in e.NewItems ?? new Element[0])
                {
                    element.SetValue(SlideProperty, this);
                    _elementsPanel.Children.Add(element);
                }
            };
        }

        public string Id { get; } = Guid.NewGuid().ToString("N");

        public ObservableCollection<Element> Elements { get; } = new ObservableCollection<Element>();

        public void Add(Element element) => Elements.Add(element);

        public void Add(IEnumerable<Element> elements)
        {
            foreach (var element in elements.ToList())
            {
                Elements.Add(element);
            }
        }

        public void RemoveAll(Predicate<Element> match) => Remove(Elements.Where(e => match(e)));

        public void Remove(Element element) => Elements.Remove(element);

        public void Remove(IEnumerable<Element> elements)
        {
            foreach (var element in elements.ToList())
            {
                Elements.Remove(element);
            }
        }

        public bool Contains(Element element) => Elements.Contains(element);

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _elementsPanel;

        protected override Size MeasureOverride(Size constraint)
        {
            _elementsPanel.Measure(constraint);
            return _elementsPanel.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _elementsPanel.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        /// <summary>
        /// The slide that holds the element, or null.
        /// </summary>
        public static Slide GetSlide(DependencyObject element) => (Slide) element.GetValue(SlideProperty);

        /// <summary>
        /// Saves a picture of the slide, drawn at the size, to the file (PNG, or JPEG for other
        /// extensions).
        /// </summary>
        public void TakeSlideNew(string path, Size size)
        {
            Measure(size);
            Arrange(new Rect(size));
            var bitmap = new RenderTargetBitmap((int) size.Width, (int) size.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            BitmapEncoder encoder = string.Equals(System.IO.Path.GetExtension(path), ".png", StringComparison.OrdinalIgnoreCase)
                ? new PngBitmapEncoder()
                : (BitmapEncoder) new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = System.IO.File.Create(path))
            {
                encoder.Save(stream);
            }
        }
    }

    /// <summary>
    /// An item on a slide, placed by its bounds and rotation.
    /// </summary>
    public class Element : ContentControl, INotifyPropertyChanged
    {
        public Rect Bounds { get; set; }

        public double Rotation { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
