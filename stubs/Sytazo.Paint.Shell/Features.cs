// Stand-in for the maker's ink-board features (Sytazo.Paint.Features): only the members EasiCamera calls; it draws nothing.
using System;
using System.Threading.Tasks;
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
    /// A picture, video or audio element on a slide.
    /// </summary>
    public class MultimediaElement : Element
    {
        public Uri Source { get; set; }

        /// <summary>
        /// The address the player opens for a source; this stand-in opens every source where it is.
        /// </summary>
        protected Task<Uri> ParseSourceAsync(Uri source) => Task.FromResult(source);
    }
}
