// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sytazo.Paint.Framework
{
    public interface IBoardService
    {
        Board Board { get; }

        Mode CurrentMode { get; set; }

        object State { get; }

        event EventHandler<ModeChangeEventArgs> ModeChanged;
    }

    public interface ISlideService
    {
        Slide CurrentSlide { get; }

        IList<Slide> Slides { get; }
    }

    public interface IElementsService
    {
    }

    public interface IElementsEventSource
    {
    }

    public interface ISlideEventSource
    {
    }

    /// <summary>
    /// The services of one board; the mode and the slides are the board's own.
    /// </summary>
    public class BoardService : IBoardService, IElementsService, IElementsEventSource, ISlideService,
        ISlideEventSource, INotifyPropertyChanged
    {
        public Board Board { get; set; }

        public object State { get; set; }

        public Mode CurrentMode
        {
            get => Board.CurrentMode;
            set
            {
                if (Board.CurrentMode != value)
                {
                    Board.CurrentMode = value;
                    ModeChanged?.Invoke(this, new ModeChangeEventArgs());
                }
            }
        }

        public Slide CurrentSlide => Board.CurrentSlide;

        public IList<Slide> Slides => Board.Slides;

        public event EventHandler<ModeChangeEventArgs> ModeChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
