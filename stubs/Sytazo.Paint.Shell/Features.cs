// Stand-in for the maker's ink-board features (Sytazo.Paint.Features): only the members EasiCamera calls; it draws nothing.
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public class ManipulationGestureSettings
    {
        public bool IsEnabled { get; set; }

        public bool IsSingleTouchEnabled { get; set; }

        public bool IsScalingEnabled { get; set; }
    }
}

namespace Sytazo.Paint.Features.Elements
{
    /// <summary>
    /// A video or audio element on a slide.
    /// </summary>
    public class MultimediaElement : Element
    {
    }
}
