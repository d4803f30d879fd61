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
using Sytazo.Paint;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// What a board offers to code that takes any board.
    /// </summary>
    public interface IBoard
    {
        Slide GetSlide(int index);
    }

    /// <summary>
    /// The board control: holds the slides, the current slide and mode, the view offset and scale,
    /// and one settings object per settings type. A new board holds one empty slide, its current one,
    /// and shows the current slide inside a <see cref="SlideViewbox"/>.
    /// </summary>
    public class Board : Control, IBoard, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ContentScaleProperty = DependencyProperty.Register(
            nameof(ContentScale), typeof(double), typeof(Board), new PropertyMetadata(1.0));

        private readonly Dictionary<Type, object> _settings = new Dictionary<Type, object>();
        private Slide _currentSlide;
        private Mode _currentMode;
        private readonly SlideViewbox _slideViewbox = new SlideViewbox();

        public Board()
        {
            AddVisualChild(_slideViewbox);
            Insert(new Slide());
            GoTo(0);
        }

        public ObservableCollection<Slide> Slides { get; } = new ObservableCollection<Slide>();

        public Vector ContentOffset { get; set; }

        public double ContentScale
        {
            get => (double) GetValue(ContentScaleProperty);
            set => SetValue(ContentScaleProperty, value);
        }

        /// <summary>
        /// The size of a slide, 1920×1080 unless set.
        /// </summary>
        public Size SlideSize { get; set; } = new Size(1920, 1080);

        public event RoutedPropertyChangedEventHandler<Slide> CurrentSlideChanged;

        public event RoutedPropertyChangedEventHandler<Mode> ModeChanged;

        /// <summary>
        /// Raised for CurrentSlide and CurrentMode, so bindings on them follow.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public Slide CurrentSlide
        {
            get => _currentSlide;
            set
            {
                _slideViewbox.Child = value;
                Change(ref _currentSlide, value, CurrentSlideChanged);
                foreach (var operation in PrepareOperations(_currentMode))
                {
                    operation.CurrentSlide = value;
                }
            }
        }

        /// <summary>
        /// The board's mode; the old mode's prepare operations are switched off and the new one's
        /// switched on, with the current slide, before <see cref="ModeChanged"/>.
        /// </summary>
        public Mode CurrentMode
        {
            get => _currentMode;
            set
            {
                if (value == _currentMode)
                {
                    return;
                }
                foreach (var operation in PrepareOperations(_currentMode))
                {
                    operation.OnSwitchOff();
                }
                foreach (var operation in PrepareOperations(value))
                {
                    operation.CurrentSlide = CurrentSlide;
                    operation.OnSwitchOn();
                }
                Change(ref _currentMode, value, ModeChanged);
            }
        }

        public int CurrentSlideIndex => Slides.IndexOf(CurrentSlide);

        public Slide GetSlide(int index) => Slides.ElementAtOrDefault(index);

        /// <summary>
        /// Adds the slide after the last one.
        /// </summary>
        public void Insert(Slide slide) => Slides.Add(slide);

        public void DeleteAt(int index) => Slides.RemoveAt(index);

        public void GoTo(int index) => CurrentSlide = GetSlide(index);

        /// <summary>
        /// Returns the board's one instance of the settings type, made on first use.
        /// </summary>
        public T GetSettings<T>() where T : new()
        {
            if (!_settings.TryGetValue(typeof(T), out var settings))
            {
                settings = new T();
                _settings[typeof(T)] = settings;
            }
            return (T) settings;
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _slideViewbox;

        protected override Size MeasureOverride(Size constraint)
        {
            _slideViewbox.Measure(constraint);
            return _slideViewbox.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _slideViewbox.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private static IEnumerable<IModePrepareOperation> PrepareOperations(Mode mode) =>
            (mode as CompositeMode)?.ModeOperations.OfType<IModePrepareOperation>() ?? Enumerable.Empty<IModePrepareOperation>();

        private void Change<T>(ref T field, T value, RoutedPropertyChangedEventHandler<T> handler,
            [CallerMemberName] string propertyName = null) where T : class
        {
            var old = field;
            field = value;
            if (old != value)
            {
                handler?.Invoke(this, new RoutedPropertyChangedEventArgs<T>(old, value));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace Sytazo.Paint
{
    /// <summary>
    /// The view box that shows the board's current slide, scaled to fit the board.
    /// </summary>
    public class SlideViewbox : Viewbox
    {
    }
}
