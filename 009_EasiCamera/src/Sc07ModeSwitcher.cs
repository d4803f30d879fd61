/*
 * Switches board modes for the SC07 setup, treating roaming and no-mode requests alike, and
 * changes which modes allow the eraser gesture while the switcher is on. Each mode change disables
 * manipulation gestures and enables single touch, except in the default pen mode.
 */
using System;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;

namespace EasiCamera
{
    public class Sc07ModeSwitcher : ModeSwitcher
    {
        public override void SwitchMode(Mode mode)
        {
            if (mode == null)
            {
                throw new ArgumentNullException(nameof(mode));
            }
            // Both kinds of request pass the board through RoamMode and leave it in NoMode with
            // manipulation enabled.
            if (Modes.RoamMode.Equals(mode) || Modes.NoMode.Equals(mode))
            {
                EC.BoardApi.Board.IsManipulationEnabled = true;
                EC.BoardApi.CurrentMode = Modes.RoamMode;
                EC.BoardApi.CurrentMode = Modes.NoMode;
            }
            else
            {
                EC.BoardApi.CurrentMode = mode;
            }
        }

        public override void SwitchOn()
        {
            EC.BoardApi.Board.GetSettings<EraserGestureSettings>().OnCanErase = mode => mode is RoamingMode || PenModeProvider.IsDefaultPenMode(mode) || mode is EraserMode || mode is UnvisibleNoMode || mode is NoMode;
            base.SwitchOn();
        }
        public override void SwitchOff()
        {
            // While the switcher is off, the no-mode types no longer allow erasing, and the board
            // is put into NoMode before the base switch-off.
            EC.BoardApi.Board.GetSettings<EraserGestureSettings>().OnCanErase = mode => mode is RoamingMode || PenModeProvider.IsDefaultPenMode(mode) || mode is EraserMode;
            SwitchMode(Modes.NoMode);
            base.SwitchOff();
        }

        protected override void Board_ModeChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<Mode> e)
        {
            var settings = EC.BoardApi.Board.GetSettings<Sytazo.Paint.Features.ManipulationGestureSettings>();
            settings.IsSingleTouchEnabled = true;
            settings.IsEnabled = false;
            if (PenModeProvider.IsDefaultPenMode(e.NewValue))
            {
                settings.IsSingleTouchEnabled = false;
            }
        }
    }
}
