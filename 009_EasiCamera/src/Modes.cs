/*
 * Central switching of board input modes. Modes holds shared mode instances and three ModeSwitcher
 * strategies, and SwitchMode delegates to whichever switcher is current. ChangeModeSwitcher
 * detaches the old switcher's ModeChanged handler and attaches the new one's, so board mode
 * changes are handled by the new switcher instead. Stash and Pop save one previous mode and
 * restore it. NormalModeSwitcher tunes manipulation gesture settings per mode, while
 * ContrastViewModeSwitcher turns gestures off on every change.
 */
using System;
using System.Windows;
using Sytazo.Paint.Features;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace EasiCamera
{

    public static class Modes
    {
        /// <summary>
        /// Holds a single saved mode, not a stack: a second Stash before Pop overwrites the first
        /// saved mode.
        /// </summary>
        private static Mode _cacheMode = null;

        public static void SwitchMode(Mode mode)
        {
            CurrentModeSwitcher.SwitchMode(mode);
        }


        public static void Stash(Mode newMode)
        {
            _cacheMode = EC.BoardApi.CurrentMode;
            SwitchMode(newMode);
        }


        public static void Pop()
        {
            // Pop without a prior Stash keeps the current mode, since a null cache falls back to
            // it. Pop assigns CurrentMode directly instead of going through the current switcher's
            // SwitchMode.
            EC.BoardApi.CurrentMode = _cacheMode ?? EC.BoardApi.CurrentMode;
            _cacheMode = null;
        }


        public static readonly Mode RoamMode = new RoamingMode();
        public static readonly WritingPenMode PenMode = PenModeProvider.GetPenMode();
        public static readonly Mode PointEraserMode = new EraserMode();
        public static readonly Mode NoMode = new NoMode();
        public static readonly Mode UnvisibleNoMode = new UnvisibleNoMode();

        public static readonly ModeSwitcher NormalModeSwitcher = new NormalModeSwitcher();
        public static readonly ModeSwitcher ContrastViewModeSwitcher = new ContrastViewModeSwitcher();
        public static readonly ModeSwitcher Sc07ModeSwitcher = new Sc07ModeSwitcher();

        /// <summary>
        /// Starts as its own NormalModeSwitcher instance, separate from the public field. The
        /// static constructor switches it off and installs the shared NormalModeSwitcher.
        /// </summary>
        private static ModeSwitcher CurrentModeSwitcher { get; set; } = new NormalModeSwitcher();

        static Modes()
        {
            ChangeModeSwitcher(NormalModeSwitcher);
        }

        public static void ChangeModeSwitcher(ModeSwitcher modeSwitcher)
        {
            // The old switcher is switched off while it is still current. For
            // ContrastViewModeSwitcher, switching off first forces NoMode.
            CurrentModeSwitcher.SwitchOff();
            CurrentModeSwitcher = modeSwitcher;
            CurrentModeSwitcher.SwitchOn();
        }

    }

    public abstract class ModeSwitcher
    {
        public abstract void SwitchMode(Mode mode);

        protected abstract void Board_ModeChanged(object sender, RoutedPropertyChangedEventArgs<Mode> e);

        public virtual void SwitchOn()
        {
            EC.BoardApi.Board.ModeChanged += this.Board_ModeChanged;
        }

        public virtual void SwitchOff()
        {
            EC.BoardApi.Board.ModeChanged -= this.Board_ModeChanged;
        }
    }

    public class NormalModeSwitcher : ModeSwitcher
    {
        public override void SwitchMode(Mode mode)
        {
            if (mode == null) throw new ArgumentNullException("mode");
            EC.BoardApi.CurrentMode = mode;
        }


        /// <summary>
        /// Gestures are re-enabled first and then narrowed by mode. Roaming allows single touch and
        /// scaling, the default pen mode disallows single touch, and eraser and NoMode disable
        /// gestures. Other modes keep whatever single-touch and scaling flags were last set.
        /// </summary>
        protected override void Board_ModeChanged(object sender, RoutedPropertyChangedEventArgs<Mode> e)
        {
            var settings = EC.BoardApi.Board.GetSettings<ManipulationGestureSettings>();
            settings.IsEnabled = true;
            if (e.NewValue is RoamingMode)
            {
                settings.IsSingleTouchEnabled = true;
                settings.IsScalingEnabled = true;
            }
            else if (PenModeProvider.IsDefaultPenMode(e.NewValue))
            {
                settings.IsSingleTouchEnabled = false;
            }
            else if (e.NewValue is EraserMode)
            {
                settings.IsEnabled = false;
            }

            // Kept outside the chain above, so NoMode disables gestures even if an earlier branch
            // also matched.
            if (e.NewValue is NoMode)
            {
                settings.IsEnabled = false;
            }
        }
    }

    public class ContrastViewModeSwitcher : ModeSwitcher
    {
        public override void SwitchMode(Mode mode)
        {
            if (mode == null)
                throw new ArgumentNullException("mode");
            // For a roam or no-mode request it assigns RoamMode and then NoMode, so the board ends
            // in NoMode in both cases.
            if (Modes.RoamMode.Equals(mode) || Modes.NoMode.Equals(mode))
            {
                EC.BoardApi.CurrentMode = Modes.RoamMode;
                EC.BoardApi.CurrentMode = Modes.NoMode;
            }
            else
            {
                EC.BoardApi.CurrentMode = mode;
            }
        }


        public override void SwitchOff()
        {
            SwitchMode(Modes.NoMode);
            base.SwitchOff();
        }


        protected override void Board_ModeChanged(object sender, RoutedPropertyChangedEventArgs<Mode> e)
        {
            // Every mode change under this switcher turns gestures off, whatever the new mode is.
            EC.BoardApi.Board.GetSettings<ManipulationGestureSettings>().IsEnabled = false;
        }
    }
}
