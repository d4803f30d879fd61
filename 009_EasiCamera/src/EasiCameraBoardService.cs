/*
 * Keeps the camera board's UI state, meaning the current function module, the sidebar status and
 * the chosen ink thickness, on top of BoardService. It raises events so other parts can react.
 * Property setters raise change events only when the value really changes, and always after the
 * new value is stored. Store and Restore methods keep a single saved module or mode, so a later
 * Store replaces the one saved before it. Several methods work through `EC.BoardApi` rather than
 * `this`, so they act on whichever instance is registered there, and the casts to IBoardService
 * need that instance to implement it. Raise methods use `?.Invoke`, so raising with no subscribers
 * does nothing.
 */
using System;
using System.Windows;
using Sytazo.Composition;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace EasiCamera
{
    public class EasiCameraBoardService : BoardService, IEasiCameraBoardService
    {
        /// <summary>
        /// _oldFunctionModule and _oldMode each hold one saved value for RestoreFunctionModule and
        /// RestoreMode; before any Store they hold their type's default.
        /// </summary>
        FunctionModule _currentFunctionModule, _oldFunctionModule;
        private Mode _oldMode;
        private SidebarStatus _currentSidebarStatus = SidebarStatus.Hidden;

        public double SelectedInkThickness { get; set; }

        public FunctionModule CurrentFunctionModule
        {
            get => _currentFunctionModule;
            set
            {
                if (_currentFunctionModule != value)
                {
                    var oldModule = _currentFunctionModule;
                    _currentFunctionModule = value;
                    // The event fires after the field is updated, so handlers reading
                    // CurrentFunctionModule already see the new module.
                    RaiseFunctionModuleChanged(new FunctionModuleChangedEventArgs
                    {
                        NewFunctionModule = value,
                        OldFunctionModule = oldModule
                    });
                }
            }
        }

        public SidebarStatus CurrentSidebarStatus
        {
            get => _currentSidebarStatus;
            set
            {
                if (_currentSidebarStatus != value)
                {
                    var oldStatus = _currentSidebarStatus;
                    _currentSidebarStatus = value;
                    RaiseSidebarStatusChanged(new ValueChangeEventArgs<SidebarStatus>(oldStatus, value));
                    // Besides the typed event, a property-change notification is raised so data
                    // bindings on CurrentSidebarStatus update too.
                    OnPropertyChanged(nameof(CurrentSidebarStatus));
                }
            }
        }

        public void TrySetPenThickness()
        {
            // ContentScale is the board's zoom; dividing by it keeps the drawn stroke the same on
            // screen, e.g. a selected thickness of 4 at scale 2 sets a document thickness of 2. A
            // scale of 0 would give an infinite thickness, since this is double division.
            var docScale = ((IBoardService) EC.BoardApi).Board.ContentScale;
            var width = EC.BoardApi.SelectedInkThickness / docScale;
            ((IBoardService) EC.BoardApi).Board.GetSettings<InkBoardSettings>().InkThickness = width;
        }

        public event EventHandler<string> NotifyMsgReceived;
        public event EventHandler<bool> CaptureAndSendToEasiNoteSuccessfully;
        public void RaiseNotifyMessage(string message)
        {
            NotifyMsgReceived?.Invoke(this, message);
        }

        public event EventHandler<ValueChangeEventArgs<SidebarStatus>> SidebarStatusChanged;

        public void RaiseSidebarStatusChanged(ValueChangeEventArgs<SidebarStatus> eventArgs)
        {
            SidebarStatusChanged?.Invoke(this, eventArgs);
        }

        public event EventHandler<FunctionModuleChangedEventArgs> FunctionModuleChanged;

        public void RaiseFunctionModuleChanged(FunctionModuleChangedEventArgs eventArgs)
        {
            FunctionModuleChanged?.Invoke(this, eventArgs);
        }
        

        public event EventHandler SelectAllSlide, CancelSelectAllSlide;

        /// <summary>
        /// Handlers get null instead of EventArgs.Empty here, as in the select-all and set-visible
        /// raisers, so they must not dereference e.
        /// </summary>
        public void RaiseSelectedSlideCountChanged()
        {
            SelectedSlideCountChanged?.Invoke(this, null);
        }

        public event EventHandler SelectedSlideCountChanged;

        public event EventHandler TryToSetSelectedItemVisible;
        public event EventHandler RefreshCameraListBoxSelectedItem;

        public void RaiseRefreshCameraListBoxSelectedItem()
        {
            RefreshCameraListBoxSelectedItem?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Goes through the property setter, so FunctionModuleChanged fires if the saved module
        /// differs from the current one.
        /// </summary>
        public void RestoreFunctionModule()
        {
            EC.BoardApi.CurrentFunctionModule = _oldFunctionModule;
        }

        public void StoreFunctionModule(FunctionModule newModule)
        {
            // When the module is already current, nothing is saved, so an earlier saved module
            // stays in place for RestoreFunctionModule.
            if (EC.BoardApi.CurrentFunctionModule != newModule)
            {
                _oldFunctionModule = EC.BoardApi.CurrentFunctionModule;
                EC.BoardApi.CurrentFunctionModule = newModule;
            }
        }

        public void RestoreMode()
        {
            ((IBoardService) EC.BoardApi).CurrentMode = _oldMode;
        }

        /// <summary>
        /// Unlike StoreFunctionModule, this always replaces the saved mode, even when newMode
        /// equals the current mode, so calling it twice loses the first saved mode.
        /// </summary>
        public void StoreMode(Mode newMode)
        {
            _oldMode = ((IBoardService) EC.BoardApi).CurrentMode;
            ((IBoardService) EC.BoardApi).CurrentMode = newMode;
        }

        public void RaiseCaptureSuccessfully(bool result)
        {
            CaptureAndSendToEasiNoteSuccessfully?.Invoke(this, result);
        }

        public void RaiseSelectAllSlide()
        {
            SelectAllSlide?.Invoke(this, null);
        }

        public void RaiseCancelSelectAllSlide()
        {
            CancelSelectAllSlide?.Invoke(this, null);
        }

        public void RaiseTryToSetSelectedItemVisible()
        {
            TryToSetSelectedItemVisible?.Invoke(this, null);
        }
    }
}
