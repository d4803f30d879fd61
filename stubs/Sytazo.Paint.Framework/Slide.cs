// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// One page of the board, holding its elements.
    /// </summary>
    public class Slide : Control
    {
        private static readonly DependencyProperty SlideProperty =
            DependencyProperty.RegisterAttached("Slide", typeof(Slide), typeof(Slide));

        public Slide()
        {
            // Each element remembers the slide that holds it, for GetSlide.
            Elements.CollectionChanged += (sender, e) =>
            {
                foreach (Element element in e.OldItems ?? new Element[0])
                {
                    element.ClearValue(SlideProperty);
                }
                foreach (Element element in e.NewItems ?? new Element[0])
                {
                    element.SetValue(SlideProperty, this);
                }
            };
        }

        public string Id { get; } = Guid.NewGuid().ToString("N");

        public ObservableCollection<Element> Elements { get; } = new ObservableCollection<Element>();

        public void Add(Element element) => Elements.Add(element);

        public void Remove(Element element) => Elements.Remove(element);

        public void Remove(IEnumerable<Element> elements)
        {
            foreach (var element in elements.ToList())
            {
                Elements.Remove(element);
            }
        }

        public bool Contains(Element element) => Elements.Contains(element);

        /// <summary>
        /// The slide that holds the element, or null.
        /// </summary>
        public static Slide GetSlide(DependencyObject element) => (Slide) element.GetValue(SlideProperty);
    }

    /// <summary>
    /// An item on a slide, placed by its bounds and rotation.
    /// </summary>
    public class Element : ContentControl
    {
        public Rect Bounds { get; set; }

        public double Rotation { get; set; }
    }
}
