// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws nothing.
using System;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A slide whose content can be moved, scaled and turned as a whole.
    /// </summary>
    public class TransformSlide : Slide
    {
        /// <summary>
        /// Scales the element to fit the slide, keeping its aspect ratio, and centres it; an
        /// element with no size of its own fills the slide.
        /// </summary>
        public void MakeElementAdaptToSlide(Element element)
        {
            var width = double.IsNaN(element.Width) ? Width : element.Width;
            var height = double.IsNaN(element.Height) ? Height : element.Height;
            var scale = Math.Min(Width / width, Height / height);
            var size = new Size(width * scale, height * scale);
            element.Bounds = new Rect(new Point((Width - size.Width) / 2, (Height - size.Height) / 2), size);
        }
    }
}
