/*
 * Runs a side-by-side comparison of up to four slides. Enter starts a session and moves the board
 * to a dedicated slide. AddViewItem and RemoveViewItem edit the session's item list,
 * FullScreenViewItem opens one item, and ResizeViewItem brings back the list saved at that moment.
 * Exit tears it all down. The session, the saved full-screen list and the function module in use
 * before entering are shared across these calls, so Enter must run first. Camera brushes on item
 * slides get resolution and bit-rate commands with fixed delays on full screen and on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Windows;
using EasiCamera.Communication;
using EasiCamera.Control.Elements_;

namespace EasiCamera.Business
{
    /// <summary>
    /// 实物对比浏览功能
    /// </summary>
    public class ContrastViewService : IContrastViewService
    {
		/// <summary>
		/// Copy of the item list taken by FullScreenViewItem. AddViewItem appends to it while in
		/// full screen, and ResizeViewItem copies it back and sets it to null, so it is null
		/// outside that span.
		/// </summary>
		private List<ContrastViewItem> _tempCacheItems;
        /// <summary>
        /// Module active before the comparison started. Exit restores it and SlideRedirect chooses
        /// where to land from it. A re-entry from ResizeViewItem leaves it unchanged.
        /// </summary>
        private FunctionModule _oldFunctionModule;
		#region properties
		public ListBox ContrastListBox { get; set; }

        /// <summary>
        /// Current ContrastViewService Session.
        /// </summary>
        public ContrastViewSession CurrentSession { get; private set; }


        #endregion

		/// <summary>
		/// Keeps at most four real items, plus the empty placeholder only while exactly one real
		/// item exists. Example: [A, Empty] loses Empty to become [A], then adding B gives [A, B]
		/// with no placeholder. With four items already it returns false. An item already present
		/// isn't added twice, but the call still returns true. Throws on null and needs an active
		/// session.
		/// </summary>
		public bool AddViewItem(ContrastViewItem viewItem)
		{
			if (viewItem == null)
			    throw new ArgumentNullException("viewItem");
			if (CurrentSession.ContrastViewItems.Contains(ContrastViewItem.EmptyViewItem))
			    CurrentSession.ContrastViewItems.Remove(ContrastViewItem.EmptyViewItem);
			if (CurrentSession.ContrastViewItems.Count >= 4)
			    return false;
			if (!CurrentSession.ContrastViewItems.Contains(viewItem))
			    CurrentSession.ContrastViewItems.Add(viewItem);
			if (CurrentSession.ContrastViewItems.Count == 1)
			    CurrentSession.ContrastViewItems.Add(ContrastViewItem.EmptyViewItem);
		    // While in full screen the new item also goes into the saved list, so it survives when
		    // ResizeViewItem restores that list.
		    if (CurrentSession.Status == ContrastViewStatus.FullScreen && _tempCacheItems != null && !_tempCacheItems.Contains(viewItem))
		    {
			    if (_tempCacheItems.Contains(ContrastViewItem.EmptyViewItem))
			        _tempCacheItems.Remove(ContrastViewItem.EmptyViewItem);
			    _tempCacheItems.Add(viewItem);
			}
			return true;
		}

		/// <summary>
		/// Starts a fresh session. The board handlers attached here are detached only in Exit, so
		/// each call needs one matching Exit.
		/// </summary>
		public void Enter()
		{
		    // Saves the current operation mode. Exit pops it back.
		    SlideOperationManager.StashOldModeForCurrentOperationType();
			Enter(null);
            EC.BoardApi.Board.TouchDown += Board_TouchDown;
		    EC.BoardApi.Board.MouseDown += Board_MouseDown;

            EC.UiService.SideBarManager.ShowSideBar();
        }

		/// <summary>
		/// A null session creates a new one. fromSelf is true only when ResizeViewItem re-enters,
		/// which keeps the module saved from before the comparison.
		/// </summary>
		public void Enter(ContrastViewSession session, bool fromSelf = false)
		{
			Log.Info("Enter contrast view service, begin to initialize resources. Is NEW SESSION?" + (session == null));

			CurrentSession = session ?? new ContrastViewSession();
			// The status is forced to Normal from whatever it was, and the old value is what
			// ViewStatusChanged reports.
			var oldViewStatus = CurrentSession.Status;
			CurrentSession.Status = ContrastViewStatus.Normal;
			
			ViewStatusChanged?.Invoke(this, new ValueChangeEventArgs<ContrastViewStatus>(oldViewStatus, CurrentSession.Status));
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.ContrastView;

		    // The slide is looked up by name. If it is missing, only a log line is written and the
		    // board stays where it is.
		    var recorderViewSlide = EC.BoardApi.Slides.FirstOrDefault(x => x.Name == "ContrastViewSlide");
		    if (recorderViewSlide != null)
		        EC.BoardApi.GoToSlide(recorderViewSlide);
		    else
		        Log.Info("Can not find the ContrastView Slide");
			
			if (!fromSelf)
			    _oldFunctionModule = EC.BoardApi.CurrentFunctionModule;
			EC.BoardApi.CurrentFunctionModule = FunctionModule.ContrastView;

            OnContrastViewStarted();

            // Runs last because it reads the session's item list.
            ResetContrastIps();
		    Log.Info("Enter contrast view service,  initialize resources has been finished.");
        }

	    /// <summary>
	    /// Rebuilds ContrastIps from the first wireless camera brush on each item slide. Items
	    /// without a brush add nothing, and two items showing the same camera add its IP twice.
	    /// </summary>
	    private void ResetContrastIps()
	    {
		    ContrastIps.Clear();
		    foreach (var viewItem in EC.ContrastViewService.CurrentSession.ContrastViewItems)
		    {
			    if (viewItem.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().Any())
			    {
				    ContrastIps.Add(
					    viewItem.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().First().Camera.Ip);
			    }
		    }
		}

		/// <summary>
		/// Does nothing without a session. Handlers and ink go first. SlideRedirect runs while the
		/// item list still exists, and then camera settings are reset. Brushes are closed and item
		/// slides deleted after that. Only then is the list cleared, the status set to Exited and
		/// the session dropped.
		/// </summary>
		public void Exit()
		{
			if (CurrentSession == null)
			    return;
		    Log.Info("Exit contrast view service.");
            EC.BoardApi.Board.TouchDown -= Board_TouchDown;
            EC.BoardApi.Board.MouseDown -= Board_MouseDown;

            var recorderViewSlide = EC.BoardApi.Slides.FirstOrDefault(x => x.Name == "ContrastViewSlide");
            if (recorderViewSlide != null)
                ECCommands.ClearAllInk.Execute(recorderViewSlide);
		    
			// Reads the item list and the saved module, so it must come before the list is
			// cleared.
			SlideRedirect();

		    // The returned task is not awaited. The method runs up to its first delay, and Exit
		    // carries on while the remaining commands go out later.
		    ResetResolutionAndBitRate();

		    CurrentSession.ContrastViewItems.ForEach(cVI =>
		    {
		        if (cVI.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().Any())
		        {
		            cVI.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault()?.Close();
		            // An item slide is deleted only if it is still on the board (index not -1) and
		            // is not the current slide.
		            var index = EC.BoardApi.Slides.IndexOf(cVI.SlideContent);
		            if(index != -1 && index != EC.BoardApi.CurrentSlideIndex)
		                EC.BoardApi.DeleteSlide(cVI.SlideContent);
                }
            });

            CurrentSession.ContrastViewItems.Clear();
			var oldViewStatus = CurrentSession.Status;
			CurrentSession.Status = ContrastViewStatus.Exited;

			ViewStatusChanged?.Invoke(this, new ValueChangeEventArgs<ContrastViewStatus>(oldViewStatus, CurrentSession.Status));
			// Restores the sidebar status cached in the session. The sidebar is shown again only
			// when that status is Normal.
			EC.BoardApi.CurrentSidebarStatus = CurrentSession.CacheSlideBarStatus;
			if (EC.BoardApi.CurrentSidebarStatus == SidebarStatus.Normal)
			    EC.UiService.SideBarManager.ShowSideBar();
			CurrentSession = null;
			EC.BoardApi.CurrentFunctionModule = _oldFunctionModule;
		    if (EC.BoardApi.CurrentFunctionModule != FunctionModule.SlidePreview)
		        PictureOperateController.CurrentController.SizeUniform();
            SlideOperationManager.PopCacheOldModeForCurrentOperationType();
            OnContrastViewStopped();
		}

	    /// <summary>
	    /// Sends each tracked camera the resolution and bit-rate commands, waiting 1.5 s and 0.8 s
	    /// after them. The camera on the current slide is handled first. Its brush is re-inserted
	    /// at 3840x2160 if it is still on the slide, and its IP is removed from the list. The
	    /// others each run in an async lambda that ForEach doesn't await, so their sequences
	    /// overlap.
	    /// </summary>
	    private async Task ResetResolutionAndBitRate()
	    {
		    var currentBrush = EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault();
		    // With no brush on the current slide, currentBrush is null and the check looks for a
		    // null IP.
		    if (ContrastIps.Contains(currentBrush?.Ip))
		    {
			    EC.WirelessCameraService.TrySendCommand(currentBrush?.Ip, WirelessTcpCmds.SetResolutionCmd,
				    WirelessTcpCmds.Resolution4KArgs);
			    await Task.Delay(1500);
			    EC.WirelessCameraService.TrySendCommand(currentBrush?.Ip, WirelessTcpCmds.SetBitRateCmd,
				    WirelessTcpCmds.SetBitRate8MArgs);
			    await Task.Delay(800);
				if (EC.BoardApi.CurrentSlide.Contains(currentBrush))
					SlideHelper.InsertNewWirelessCamera(EC.BoardApi.CurrentSlide, currentBrush, 3840, 2160);
				ContrastIps.Remove(currentBrush?.Ip);
		    }
		    ContrastIps.Distinct().ForEach(async ip =>
		    {
			    EC.WirelessCameraService.TrySendCommand(ip, WirelessTcpCmds.SetResolutionCmd,
				    WirelessTcpCmds.Resolution4KArgs);
			    await Task.Delay(1500);
			    EC.WirelessCameraService.TrySendCommand(ip, WirelessTcpCmds.SetBitRateCmd,
				    WirelessTcpCmds.SetBitRate8MArgs);
			    await Task.Delay(800);
		    });
	    }

	    /// <summary>
		/// 全屏预览
		/// </summary>
		public async void FullScreenViewItem(ContrastViewItem viewItem)
		{
			if(viewItem == null)
			    throw new ArgumentNullException("viewItem");

			var oldViewStatus = CurrentSession.Status;
			CurrentSession.Status = ContrastViewStatus.FullScreen;
		    SlideOperationManager.StashOldModeForCurrentOperationType();
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.FullScreenSidebar;

            // A separate list, so later changes to the session list don't alter what
            // ResizeViewItem restores.
            _tempCacheItems = new List<ContrastViewItem>(CurrentSession.ContrastViewItems);

            ViewStatusChanged?.Invoke(this, new ValueChangeEventArgs<ContrastViewStatus>(oldViewStatus, CurrentSession.Status));
		    if (viewItem.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().Any())
		    {
		        var visualBrush = viewItem.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().First();
		        visualBrush.Close();
		        EC.BoardApi.GoToSlide(viewItem.SlideContent);
		        SlideOperationManager.ApplyCacheModeForCurrentOperationType();
		        EC.WirelessCameraService.TrySendCommand(visualBrush.Camera.Ip, WirelessTcpCmds.SetResolutionCmd,
		            WirelessTcpCmds.Resolution4KArgs);
				await Task.Delay(1500);
                EC.WirelessCameraService.TrySendCommand(visualBrush.Camera.Ip, WirelessTcpCmds.SetBitRateCmd,
                    WirelessTcpCmds.SetBitRate8MArgs);
				await Task.Delay(800);
                // The status is checked again after the delays because the user may have left full
                // screen, or the comparison view (no session then), meanwhile. Existing brushes are
                // closed and replaced by a single 3840x2160 brush, under LockObject.
                if (EC.ContrastViewService.CurrentSession?.Status == ContrastViewStatus.FullScreen)
                {
                    lock (LockObject)
                    {
                        // ToList takes a snapshot so the slide's elements can be removed inside
                        // the loop.
                        foreach (var wirelessCameraBrush in viewItem.SlideContent.Elements.OfType<WirelessCameraVisualBrush>().ToList())
                        {
                            wirelessCameraBrush.Close();
                            viewItem.SlideContent.Remove(wirelessCameraBrush);
                        }
						SlideHelper.InsertNewWirelessCamera(viewItem.SlideContent, visualBrush, 3840, 2160);
                    }
                }
            }
		    else
		    {
		        EC.BoardApi.GoToSlide(viewItem.SlideContent);
		        SlideOperationManager.ApplyCacheModeForCurrentOperationType();
            }
		}

		/// <summary>
		/// Returns false if the item isn't in the list. If exactly one real item remains, the
		/// placeholder is added: [A, B] minus B gives [A, Empty]. If only placeholders remain, one
		/// is removed, as with [A, Empty] minus A giving [], and the result becomes that removal's
		/// outcome. ItemRemoved fires with the slide whenever the first removal succeeded.
		/// </summary>
		public bool RemoveViewItem(ContrastViewItem viewItem)
		{
			var result = CurrentSession.ContrastViewItems.Remove(viewItem);
			if (result)
			{
				if (CurrentSession.ContrastViewItems.Count(x => !x.Equals(ContrastViewItem.EmptyViewItem)) == 1)
				    CurrentSession.ContrastViewItems.Add(ContrastViewItem.EmptyViewItem);
				else if (CurrentSession.ContrastViewItems.All(x => x.Equals(ContrastViewItem.EmptyViewItem)))
				    result = CurrentSession.ContrastViewItems.Remove(ContrastViewItem.EmptyViewItem);
				OnItemRemoved(viewItem);
			}
			return result;
		}

		/// <summary>
		/// Leaves full screen by putting the saved list back. The selection is re-pointed to the
		/// restored item with the same slide, or null if none matches. Enter re-runs with fromSelf.
		/// FullScreenViewItem must have run first, since _tempCacheItems is null otherwise.
		/// Listeners receive FullScreen to Normal twice: once from Enter and once here.
		/// </summary>
		public async void ResizeViewItem()
		{
			if (CurrentSession == null)
			    return;
			var oldViewStatus = CurrentSession.Status;
			
		    var tempSelectedItem = CurrentSession.SelectedViewItem;
		    CurrentSession.ContrastViewItems.Clear();
		    _tempCacheItems.ForEach(x => CurrentSession.ContrastViewItems.Add(x));
		    _tempCacheItems.Clear();
		    _tempCacheItems = null;
            if (tempSelectedItem != null)
                CurrentSession.SelectedViewItem =
                    CurrentSession.ContrastViewItems.FirstOrDefault(x => x.SlideContent.Equals(tempSelectedItem.SlideContent));

            Enter(CurrentSession, true);
		    SlideOperationManager.ApplyCacheModeForCurrentOperationType();
            ViewStatusChanged?.Invoke(this, new ValueChangeEventArgs<ContrastViewStatus>(oldViewStatus, CurrentSession.Status));
		}

	    public event EventHandler<ValueChangeEventArgs<ContrastViewStatus>> ViewStatusChanged;

		public event EventHandler ContrastViewStarted;
		public event EventHandler ContrastViewStopped;
		public event EventHandler<Slide> ItemRemoved;

		private void OnContrastViewStarted()
		{
		    ContrastViewStarted?.Invoke(this, System.EventArgs.Empty);
		}

		private void OnContrastViewStopped()
		{
            ContrastViewStopped?.Invoke(this, System.EventArgs.Empty);
		}

		private void OnItemRemoved(ContrastViewItem item)
		{
		    ItemRemoved?.Invoke(this, item.SlideContent);
		}

		/// <summary>
		/// From slide preview it goes to slide 2 and cancels select-all. Otherwise, exactly one
		/// real item opens that item's slide. Zero or several items switch to the main camera.
		/// </summary>
		private void SlideRedirect()
		{
		    if (_oldFunctionModule == FunctionModule.SlidePreview)
		    {
		        EC.BoardApi.GoToSlide(2);
                EC.BoardApi.RaiseCancelSelectAllSlide();
		        return;
		    }

			var count = CurrentSession.ContrastViewItems.Count(x => !x.Equals(ContrastViewItem.EmptyViewItem));
			if (count == 1)
			{
			    var temp = CurrentSession.ContrastViewItems.FirstOrDefault(x => !x.Equals(ContrastViewItem.EmptyViewItem));
				if (temp != null) EC.BoardApi.GoToSlide(temp.SlideContent);
			}
			else
                EC.CameraApi.DeviceViewModel.SwitchToMainCamera();
        }

		private void Board_MouseDown(object sender, MouseButtonEventArgs e)
		{
		    HideSideBar();
		}

		private void Board_TouchDown(object sender, TouchEventArgs e)
		{
		    HideSideBar();
		}

		
		/// <summary>
		/// A board press switches to the full-screen sidebar only when the status is Normal, at
		/// least two real items exist, and the mode is a pen mode or the point eraser. Otherwise
		/// nothing changes.
		/// </summary>
		private void HideSideBar()
		{
            if (CurrentSession.Status != ContrastViewStatus.Normal ||
				CurrentSession.ContrastViewItems.Count(x => !x.Equals(ContrastViewItem.EmptyViewItem)) <= 1)
			    return;
		    if (PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode) ||
		        EC.BoardApi.CurrentMode.Equals(Modes.PointEraserMode))
		    {
		        EC.BoardApi.CurrentSidebarStatus = SidebarStatus.FullScreenSidebar;
		    }
		}

        /// <summary>
        /// IPs of cameras shown in the comparison. ResetContrastIps fills it on Enter, and
        /// ResetResolutionAndBitRate reads and trims it on Exit.
        /// </summary>
        public List<string> ContrastIps { get; } = new List<string>();
        /// <summary>
        /// Public, so other code can take the same lock when changing brushes on a full-screen
        /// slide.
        /// </summary>
        public object LockObject { get; } = new object();
    }
}
