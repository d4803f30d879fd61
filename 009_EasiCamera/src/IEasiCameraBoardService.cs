/*
 * Central board service that combines the board, element and slide services with property
 * notification, and pairs a Raise method with each event declared here so any component can
 * broadcast changes such as sidebar status, function module and slide selection.
 */
using System;
using System.ComponentModel;
using Sytazo.Paint.Framework;

namespace EasiCamera
{
    public interface IEasiCameraBoardService:
        IBoardService,
        IElementsService, IElementsEventSource,
        ISlideService, ISlideEventSource,
        INotifyPropertyChanged
    {
        double SelectedInkThickness { get; set; } 

        /// <summary>
        /// 当前功能应用模块
        /// </summary>
        FunctionModule CurrentFunctionModule { get; set; } 

        /// <summary>
        /// 当前应用状态
        /// </summary>
        SidebarStatus CurrentSidebarStatus { get; set; }

        void TrySetPenThickness();

        void RaiseNotifyMessage(string message);

        event EventHandler<string> NotifyMsgReceived;

        /// <summary>
        /// Named differently from its event: this pairs with CaptureAndSendToEasiNoteSuccessfully
        /// and passes the bool result.
        /// </summary>
        void RaiseCaptureSuccessfully(bool result);

        event EventHandler<bool> CaptureAndSendToEasiNoteSuccessfully;

        void RaiseSidebarStatusChanged(ValueChangeEventArgs<SidebarStatus> eventArgs);

        event EventHandler<ValueChangeEventArgs<SidebarStatus>> SidebarStatusChanged;

        void RaiseFunctionModuleChanged(FunctionModuleChangedEventArgs eventArgs);

        event EventHandler<FunctionModuleChangedEventArgs> FunctionModuleChanged;


        void RaiseSelectAllSlide();

        event EventHandler SelectAllSlide;

        void RaiseCancelSelectAllSlide();

        event EventHandler CancelSelectAllSlide;

        void RaiseSelectedSlideCountChanged();

        event EventHandler SelectedSlideCountChanged;

        void RaiseTryToSetSelectedItemVisible();

        event EventHandler TryToSetSelectedItemVisible;

        void RaiseRefreshCameraListBoxSelectedItem();

        event EventHandler RefreshCameraListBoxSelectedItem;

        /// <summary>
        /// StoreFunctionModule takes the new module and RestoreFunctionModule takes no argument, so
        /// the service itself keeps what Restore returns to.
        /// </summary>
        void RestoreFunctionModule();

        void StoreFunctionModule(FunctionModule newModule);

        /// <summary>
        /// Mode follows the same pattern: StoreMode takes the new mode and RestoreMode relies on
        /// state the service keeps.
        /// </summary>
        void RestoreMode();

        void StoreMode(Mode newMode);
    }
}
