// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// One page of the board, holding its elements.
    /// </summary>
    public class Slide : Control
    {
        public string Id { get; } = Guid.NewGuid().ToString("N");

        public ObservableCollection<Element> Elements { get; } = new ObservableCollection<Element>();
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
