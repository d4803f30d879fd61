/*
 * Keeps one GestureMode per GestureModeType in a static dictionary and tracks which of them is
 * current. The first mode registered through AddCustomMode becomes current and is attached at
 * once; SwitchGestureMode later detaches the current mode before attaching the cached mode for the
 * requested type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework;

namespace EasiCamera
{
    public static class GestureModeController
    {
        private static readonly Dictionary<GestureModeType, GestureMode> _cacheModeDic =
            new Dictionary<GestureModeType, GestureMode>();

        private static GestureMode _currentGestureMode;

        public static void AddCustomMode(GestureMode mode)
        {
            // The first mode added becomes current and is attached right away.
            if (_currentGestureMode == null)
            {
                _currentGestureMode = mode;
                _currentGestureMode.Attach();
            }

            // Adding a mode whose type is already present replaces the cached entry without
            // detaching the one it replaces.
            _cacheModeDic[mode.ModeType] = mode ?? throw new ArgumentNullException(nameof(mode));
        }

        public static void RemoveCustomeMode(GestureMode mode)
        {
            if (mode == null) throw new ArgumentNullException(nameof(mode));

            // Removing the current mode neither detaches it nor clears CurrentGestureMode.
            if (_cacheModeDic.ContainsKey(mode.ModeType))
            {
                _cacheModeDic.Remove(mode.ModeType);
            }
        }

        public static GestureMode CurrentGestureMode => _currentGestureMode;

        public static void SwitchGestureMode(GestureModeType targetModeType)
        {
            // Switching to the current type returns at once; otherwise the current mode is
            // detached first, and the indexer then throws KeyNotFoundException for a type that was
            // never added.
            if (_currentGestureMode?.ModeType == targetModeType) return;

            _currentGestureMode?.Detach();

            _currentGestureMode = _cacheModeDic[targetModeType];
            _currentGestureMode.Attach();
        }
    }

    /// <summary>
    /// A subclass sets ModeType in its constructor, since the controller keys its cache by that
    /// value.
    /// </summary>
    public abstract class GestureMode
    {
        protected readonly FrameworkElement AssociateElement;

        protected GestureMode(FrameworkElement associateElement)
        {
            AssociateElement = associateElement;
        }

        public abstract void Attach();

        public abstract void Detach();

        public GestureModeType ModeType { get; protected set; }

        public bool IsGestureModeEnabled { get; set; }
    }
}
