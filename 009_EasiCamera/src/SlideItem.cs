/*
 * UserControl that stands for one slide in a slide list. It exposes bindable index, slide, video
 * flag, duration and bounds, plus an attached HasAnimation flag that can be set on any element.
 * SearchMediaElement picks the slide's first multimedia element. ToString reports the slide's
 * position in the board's slide list together with its id.
 */
using Sytazo.Paint.Framework;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EasiCamera
{
    public class SlideItem : UserControl
    {
        public SlideItem()
        {
        }
        /// <summary>
        /// 当前Magnifier是否需要动画效果
        /// </summary>
        /// <param name="element">修改判断条件</param>
        /// <param name="value">当前Magnifier是否需要动画效果</param>
        public static void SetHasAnimation(DependencyObject element, bool value) => element.SetValue(HasAnimationProperty, value);
        /// <summary>
        /// Reads the attached flag; elements that never had it set return the metadata default
        /// false.
        /// </summary>
        public static bool GetHasAnimation(DependencyObject element) => (bool)element.GetValue(HasAnimationProperty);

        /// <summary>
        /// Attached rather than plain, so the flag can be set on any DependencyObject, not only on
        /// a SlideItem.
        /// </summary>
        public static readonly DependencyProperty HasAnimationProperty =
            DependencyProperty.RegisterAttached("HasAnimation", typeof(bool), typeof(SlideItem), new PropertyMetadata(false));

        /// <summary>
        /// Index is stored independently of the slide; ToString computes the position from
        /// EC.BoardApi.Slides instead, so the two values need not agree.
        /// </summary>
        public static readonly DependencyProperty IndexProperty =
           DependencyProperty.Register("Index", typeof(int), typeof(SlideItem), new PropertyMetadata(0));

        public static readonly DependencyProperty SlideProperty =
          DependencyProperty.Register("Slide", typeof(Slide), typeof(SlideItem), new PropertyMetadata(null));

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public Slide Slide
        {
            get { return (Slide)GetValue(SlideProperty); }
            set { SetValue(SlideProperty, value); }
        }

        public static readonly DependencyProperty IsVideoProperty =
          DependencyProperty.Register("IsVideo", typeof(bool), typeof(SlideItem), new PropertyMetadata(false));

        public bool IsVideo
        {
            get { return (bool)GetValue(IsVideoProperty); }
            set { SetValue(IsVideoProperty, value); }
        }

        /// <summary>
        /// Defaults to a zero TimeSpan.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
         DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(SlideItem), new PropertyMetadata(new TimeSpan()));

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// The default is new Rect(), which has position and size all zero; it is not Rect.Empty.
        /// </summary>
        public static readonly DependencyProperty SlideBoundsProperty =
           DependencyProperty.Register("SlideBounds", typeof(Rect), typeof(SlideItem), new PropertyMetadata(new Rect()));

        public Rect SlideBounds
        {
            get { return (Rect)GetValue(SlideBoundsProperty); }
            set { SetValue(SlideBoundsProperty, value); }
        }

        /// <summary>
        /// Returns the first element in slide order that is a MultimediaElement, or null when the
        /// slide has none. Requires Slide to be set.
        /// </summary>
        public Sytazo.Paint.Features.Elements.MultimediaElement SearchMediaElement()
        {
            return Slide.Elements.FirstOrDefault(x => x is Sytazo.Paint.Features.Elements.MultimediaElement) as Sytazo.Paint.Features.Elements.MultimediaElement;
        }

        /// <summary>
        /// Requires Slide to be set, since it reads Slide.Id and searches the board's slide list
        /// for it.
        /// </summary>
        public override string ToString()
        {
            return $"Slide index:{EC.BoardApi.Slides.IndexOf(Slide)}, slide id:{Slide.Id}";
        }
    }
}
