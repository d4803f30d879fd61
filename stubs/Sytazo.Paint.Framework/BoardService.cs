// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.Documents;
using Sytazo.Paint.Operations;

namespace Sytazo.Paint.Framework
{
    public interface IBoardService
    {
        Board Board { get; }

        Slide CurrentSlide { get; }

        /// <summary>
        /// The history the board records its operations in.
        /// </summary>
        IUndoRedoProvider UndoRedo { get; set; }

        Mode CurrentMode { get; set; }

        object State { get; }

        event EventHandler<ModeChangeEventArgs> ModeChanged;
    }

    public interface ISlideService
    {
        ObservableCollection<Slide> Slides { get; }

        int SlideCount { get; }

        int CurrentSlideIndex { get; }

        void GoToSlide(int index);

        void GoToSlide(Slide slide);

        /// <summary>
        /// Adds the slide after the last one; the current slide stays.
        /// </summary>
        void InsertSlide(Slide slide);

        void DeleteSlide(Slide slide);
    }

    public interface IElementsService
    {
    }

    public interface IElementsEventSource
    {
    }

    public interface ISlideEventSource
    {
        event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanging;

        event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanged;

        event EventHandler<SlidesEventArgs> SlidesInserted;

        event EventHandler<SlidesEventArgs> SlidesDeleted;
    }

    public class SlidesEventArgs : EventArgs
    {
        public SlidesEventArgs(IList<Slide> slides)
        {
            Slides = slides;
        }

        public IList<Slide> Slides { get; }
    }

    public class CurrentSlideChangeEventArgs : EventArgs
    {
        public CurrentSlideChangeEventArgs(Slide oldValue, Slide newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Slide OldValue { get; }

        public Slide NewValue { get; }
    }

    /// <summary>
    /// The services of one board; the mode and the slides are the board's own.
    /// </summary>
    public class BoardService : IBoardService, IElementsService, IElementsEventSource, ISlideService,
        ISlideEventSource, INotifyPropertyChanged
    {
        private Board _board;

        public Board Board
        {
            get => _board;
            set
            {
                _board = value;
                UndoRedo = new BoardUndoRedoProvider(value);
                _board.CurrentSlideChanged += (sender, e) =>
                    CurrentSlideChanged?.Invoke(this, new CurrentSlideChangeEventArgs(e.OldValue, e.NewValue));
            }
        }

        public object State { get; set; }

        public IUndoRedoProvider UndoRedo { get; set; }

        public Mode CurrentMode
        {
            get => Board.CurrentMode;
            set
            {
                if (Board.CurrentMode != value)
                {
                    Board.CurrentMode = value;
                    ModeChanged?.Invoke(this, new ModeChangeEventArgs(value));
                }
            }
        }

        public Slide CurrentSlide => Board.CurrentSlide;

        public ObservableCollection<Slide> Slides => Board.Slides;

        public int SlideCount => Board.Slides.Count;

        public int CurrentSlideIndex => Board.Slides.IndexOf(CurrentSlide);

        public void GoToSlide(int index) => GoToSlide(Board.GetSlide(index));

        /// <summary>
        /// Makes the slide current; CurrentSlideChanging comes first, CurrentSlideChanged after.
        /// </summary>
        public void GoToSlide(Slide slide)
        {
            if (slide != null && slide != CurrentSlide)
            {
                CurrentSlideChanging?.Invoke(this, new CurrentSlideChangeEventArgs(CurrentSlide, slide));
                Board.CurrentSlide = slide;
            }
        }

        public void InsertSlide(Slide slide)
        {
            Board.Slides.Add(slide);
            SlidesInserted?.Invoke(this, new SlidesEventArgs(new[] { slide }));
        }

        public event EventHandler<ModeChangeEventArgs> ModeChanged;

        public event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanging;

        public event EventHandler<CurrentSlideChangeEventArgs> CurrentSlideChanged;

        public event EventHandler<SlidesEventArgs> SlidesInserted;

        public event EventHandler<SlidesEventArgs> SlidesDeleted;

        public void DeleteSlide(Slide slide)
        {
            if (Board.Slides.Remove(slide))
            {
                SlidesDeleted?.Invoke(this, new SlidesEventArgs(new[] { slide }));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
