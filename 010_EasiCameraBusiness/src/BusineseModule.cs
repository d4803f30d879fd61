/*
 * Sets up the business layer when the module starts and binds every ECCommands entry to a handler.
 * Initialize places the camera, FTP, wireless camera, image and share services on the shared EC
 * object. It then writes ffdshow registry values and builds the commands. Most handlers reach the
 * live camera through EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance and report
 * usage through EC.EventReporter. Commands that need a device take HasCameras or a brightness
 * check as their can-execute condition, so they are disabled when that check is false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Composition;
using Sytazo.Documents;
using Sytazo.IO;
using Sytazo.Net;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Operations;
using Sytazo.WebService;
using Sytazo.WebService.Lychee;
using Sytazo.Windows;
using Sytazo.Windows.Input;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using Sytazo.EasiUI.Controls;
using DirectShowLib;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;
using EasiCamera.Helpers;
using EasiCamera.Util;
using Microsoft.Win32;
using Newtonsoft.Json;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace EasiCamera.Business
{
    /// <summary>
    /// 业务层Module
    /// </summary>
    [Module]
    public class BusineseModule : IModule
    {
        /// <summary>
        /// Creates the services on EC before building the commands. The registry step sits between
        /// them, and a failure there is logged rather than thrown, so command setup still runs.
        /// </summary>
        public void Initialize()
        {
            // start service
            EC.CameraApi     = new CameraService();
            EC.FtpService    = new FtpService();
            EC.WirelessCameraService = new WirelessCameraService();
            EC.ImageApi      = new ImageService();
            EC.ShareService  = new ShareService();
            InitilizeFfdshowRegistKeyInfo();
            this.InitialCommands();
        }

        /// <summary>
        /// Writes three DWORD values under HKCU\Software\GNU\ffdshow through the shared
        /// RegistryHelper instance: isBlacklist = 0, isWhitelist = 0 and mjpg = 1.
        /// </summary>
        private void InitilizeFfdshowRegistKeyInfo()
        {
            RegistryHelper helper  = RegistryHelper.GetInstance();
            // The helper is a single shared instance, so its current root key is saved here and
            // put back in finally, even when a write throws.
            var            tempKey = helper.BaseRegistryKey;
            try
            {
                helper.BaseRegistryKey = Registry.CurrentUser;
                helper.SubKey          = @"Software\GNU\ffdshow";
                helper.Write("isBlacklist", 0, RegistryValueKind.DWord);
                helper.Write("isWhitelist", 0, RegistryValueKind.DWord);
                helper.Write("mjpg", 1, RegistryValueKind.DWord);
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                helper.BaseRegistryKey = tempKey;
            }

        }

        /// <summary>
        /// 杀掉当前进程
        /// </summary>
        private void KillCurrentProcess()
        {
            // Runs on a pool thread and spins on a stopwatch for 3000 ms before killing the
            // process. The Close command first queues the main-window close on the dispatcher, and
            // this delay gives that close time to run. Any exception from Kill is only logged.
            Task.Run(() =>
            {
                Stopwatch sw = Stopwatch.StartNew();
                do
                {
                } while (sw.ElapsedMilliseconds < 3000);
                sw.Stop();
                try
                {
                    Process.GetCurrentProcess().Kill();
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }

        private void InitialCommands()
        {
            // Stops the preview camera first, then queues the main-window close at Input priority,
            // then starts the delayed process kill. The kill ends the process even if the window
            // close never completes.
            ECCommands.Close = new DelegateCommand(() =>
            {
                // 首先停止摄像头
                EC.CameraApi?.DeviceViewModel.MainPreViewElement.CameraInstance?.Stop();
                Application.Current.Dispatcher.InvokeAsync(Application.Current.MainWindow.Close, System.Windows.Threading.DispatcherPriority.Input);
                // 延时结束当前进程
                KillCurrentProcess();
            });
            ECCommands.Minimize = new DelegateCommand(() =>
            {
                // Besides minimizing, this clears the automatic picture selection, so a restored
                // window starts with no auto-selected paths.
                EC.EventReporter.ReportEvent("tb_minimize");
                SystemCommands.MinimizeWindow(Application.Current.MainWindow);
                EC.ImageApi.ImagesViewModel.AutoSelectedPicturePathList.Clear();
            });
            ECCommands.RestoreWindow = new DelegateCommand(() => {
                // Restores only when the state is not already Normal; MaximizeWindow below follows
                // the same pattern for Maximized.
                if (Application.Current.MainWindow?.WindowState != WindowState.Normal)
                {
                    SystemCommands.RestoreWindow(Application.Current.MainWindow);
                }
            });
            ECCommands.MaximizeWindow = new DelegateCommand(() =>
            {
                if (Application.Current.MainWindow?.WindowState != WindowState.Maximized)
                {
                    SystemCommands.MaximizeWindow(Application.Current.MainWindow);
                }
            });
            ECCommands.CaptureImage = new DelegateCommand(CaptureImage);
            // Freeze and unfreeze are enabled only while the device list holds at least one
            // camera.
            ECCommands.FreezeCamera = new DelegateCommand(FreezeCamera, HasCameras);
            ECCommands.UnFreezeCamera = new DelegateCommand(UnFreezeCamera, HasCameras);
            ECCommands.ToHardpenMode = new DelegateCommand(ToHardpenMode);
            ECCommands.ToEraseMode = new DelegateCommand(async () =>
            {
                // 橡皮擦命令模式统一，都是切换到点式橡皮
                Modes.SwitchMode(Modes.PointEraserMode);
            });
            ECCommands.ToRoamMode = new DelegateCommand(() =>
            {
                EC.EventReporter.ReportEvent("tb_roamMode");
                Modes.SwitchMode(Modes.RoamMode);
            });
            // Can-execute asks whichever picture controller is current, so the zoom buttons follow
            // the active slide operation.
            ECCommands.ZoomIn = new DelegateCommand(ZoomIn, () => PictureOperateController.CurrentController.CanZoomIn());
            ECCommands.ZoomOut = new DelegateCommand(ZoomOut, () => PictureOperateController.CurrentController.CanZoomOut());
            // Takes the target slide as the command parameter; ClearAllInk below treats a null
            // parameter as a no-op.
            ECCommands.ClearAllInk = new DelegateCommand<Slide>(ClearAllInk);
            ECCommands.InsertIntoEasiNote = new DelegateCommand(InsertIntoEasiNote);
            ECCommands.HighQualityFirst = new DelegateCommand(() =>
            {
                EC.EventReporter.ReportEvent("adj_highQualityFirst");
                // FluencyFirst is a single flag: HighQualityFirst sets it to false and
                // FluencyFirst sets it to true.
                EC.CameraApi.CaptureParameter.FluencyFirst = false;
            }, HasCameras);
            ECCommands.FluencyFirst = new DelegateCommand(() =>
            {
                EC.EventReporter.ReportEvent("adj_fluencyFirst");
                EC.CameraApi.CaptureParameter.FluencyFirst = true;
            },HasCameras);
            ECCommands.LockFocus = new DelegateCommand(() =>
            {
                EC.EventReporter.ReportEvent("device_LockFocus");
                // Sends the focus change to the device first, then records AutoFocus = false so
                // the stored frame parameters match the device. AutoFocus below does the reverse.
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.LockFocus();
			    EC.CameraApi.PictureFrameParatmeters.AutoFocus = false;
			}, HasCameras);
            ECCommands.AutoFocus = new DelegateCommand(() =>
            {
                EC.EventReporter.ReportEvent("device_AutoFocus");
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.SetToAutoFocus();
                EC.CameraApi.PictureFrameParatmeters.AutoFocus = true;
            }, HasCameras);
            ECCommands.ResetCameraView = new DelegateCommand(ResetCameraView);
            ECCommands.GotoEasiNote = new DelegateCommand(GotoEasiNote);
            ECCommands.CaptureAndSendToEasiNote = new DelegateCommand(async () =>
            {
                await this.CaptureAndSendToEasiNoteAsync();
            });

            // Goes through AppMinimize, which runs the Minimize command, so its event report and
            // selection clearing also happen.
            ECCommands.BackToEn = new DelegateCommand(this.AppMinimize);

            ECCommands.CameraAutoMode = new DelegateCommand(() =>
            {
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.SetAuto();
            });

            ECCommands.Undo = new DelegateCommand(() =>
            {
                EC.EventReporter.ReportEvent("tb_Undo");
                // Undoes exactly one step.
                EC.UndoRedo.Undo(1);
            });

            // 亮度的自动
            ECCommands.AutoToBrightness = new DelegateCommand(() =>
            {
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.BrightnessAuto();
                EC.EventReporter.ReportEvent("adj_lightnessAuto");
            });

            // 增加亮度
            ECCommands.PlusBrightness = new DelegateCommand(
            () =>
            {
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.BrightnessPlus();
                EC.EventReporter.ReportEvent("adj_lightnessPlus");
            }, () =>
            {
                var instance = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance;
                // Example: with CurrentBrightness 10 and MaxBrightness 10 this returns false, so
                // the plus button is disabled. MinusBrightness uses the same test against
                // MinBrightness.
                return instance.CurrentBrightness < instance.MaxBrightness;
            });

            // 降低亮度
            ECCommands.MinusBrightness = new DelegateCommand(
                () =>
                {
                    EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.BrightnessMinus();
                    EC.EventReporter.ReportEvent("adj_lightnessMinus");
                }, () =>
                {
                    var instance = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance;
                    return instance.CurrentBrightness > instance.MinBrightness;
                });
            ECCommands.ToDynamicMode = new DelegateCommand(() =>
            {
                EC.CameraApi.ChangeCameraUsageMode(UsageMode.DynamicMode);
                EC.EventReporter.ReportEvent("adj_dynamicMode");
            });
            ECCommands.ToTextMode = new DelegateCommand(() =>
            {
                EC.CameraApi.ChangeCameraUsageMode(UsageMode.TextMode);
                EC.EventReporter.ReportEvent("adj_textMode");
            });
            ECCommands.ToPhotoMode = new DelegateCommand(() =>
            {
                // Unlike the dynamic and text modes, switching to photo mode reports no event.
                EC.CameraApi.ChangeCameraUsageMode(UsageMode.PhotoMode);
            });

            ECCommands.ResetViewToUniform = new DelegateCommand(SizeUniform);
            ECCommands.OpenOrCloseLight = new DelegateCommand(ClickLightButton);
        }

        /// <summary>
        /// Serves as the can-execute test for device-bound commands; it is true when at least one
        /// camera is listed.
        /// </summary>
        private bool HasCameras() => EC.CameraApi.DeviceViewModel.Cameras.Count > 0;

        /// <summary>
        /// 点击灯光按钮执行事件
        /// </summary>
        private void ClickLightButton()
        {
            // Toggles the light based on EC.CameraApi.IsLedOn, not on a value read from the
            // device. SC05 cameras switch it through the BacklightCompensation video property, set
            // to 1 or 0 as a string value. Other cameras use the controller's HID component.
            // IsLedOn flips even when the HID component is null, and the new state is reported as
            // "True" or "False".
            var element      = EC.CameraApi.DeviceViewModel.MainPreViewElement;
            var cameraInstance = element.CameraInstance;

            var isSpecificSeeCam = element.Camera.IsSpecificVelsatecCamera(VelsatecCameraType.SC05);
            if (EC.CameraApi.IsLedOn)
            {
                // A3单独处理
                if (isSpecificSeeCam)
                {
                    cameraInstance?.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.BacklightCompensation, 0,
                        InputValueType.String);
                }
                else
                {
                    EC.CameraApi.CurrentCameraController.HidComponent?.TurnOffLight();
                }

                EC.CameraApi.IsLedOn = false;
            }
            else
            {
                if (isSpecificSeeCam)
                {
                    cameraInstance?.Camera.SetVideoProcAmpParameter(VideoProcAmpProperty.BacklightCompensation, 1,
                        InputValueType.String);
                }
                else
                {
                    EC.CameraApi.CurrentCameraController.HidComponent?.TurnOnLight();
                }

                EC.CameraApi.IsLedOn = true;
            }
            EC.EventReporter.ReportEvent("tb_light", EC.CameraApi.IsLedOn.ToString());
        }

        private void SizeUniform()
        {
            // SizeUniform, ZoomIn and ZoomOut all forward to the picture controller that
            // SlideOperationManager last made current.
            PictureOperateController.CurrentController.SizeUniform();
        }

        private void ZoomIn()
        {
            PictureOperateController.CurrentController.ZoomIn();
        }

        private void ZoomOut()
        {
            PictureOperateController.CurrentController.ZoomOut();
        }

        private void AppMinimize()
        {
            // Reports the mode switch, then reuses the Minimize command rather than minimizing
            // directly.
            EC.EventReporter.ReportEvent("nt_ModeSwitch");
            ECCommands.ExecuteCommand(ECCommands.Minimize);
        }

        private async Task CaptureAndSendToEasiNoteAsync()
        {
            // A frozen preview is never captured; the user is told to unfreeze instead.
            if (EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance.IsFreeze == false)
            {
                var error = CommandHelper.CanInsertIntoEasiNote();
                if (error.NoError)
                {
                    // Waits for the capture to finish and sends the file only if a path came back
                    // and the file exists. Both Success and CmdSuccess count as delivered and
                    // raise the success event. The result is logged in every case where a file was
                    // sent.
                    string fileName = await EC.ImageApi.CaptureImage();
                    if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                    {
                        var result = EC.Communication.SendImageToEasinote(new List<string> { fileName });
                        if (result == CommunicationModel.SendDataResult.Success ||
                            result == CommunicationModel.SendDataResult.CmdSuccess)
                        {
                            EC.BoardApi.RaiseCaptureSuccessfully(true);
                        }

                        Log.Info("picture insert result:" + result);
                    }
                }
                else
                {
                    // When EC.Notification is not set, the error from the insert check is dropped
                    // without any message.
                    if (EC.Notification != null)
                    {
                        await EC.Notification.ShowAsync(new MessageDialog(error.ErrorText, Lang.Get("Lang.NotiCaption"))
                        {
                            OwnerWindow = Application.Current.MainWindow
                        });
                    }

                }
            }
            else
            {
                EC.BoardApi.RaiseNotifyMessage(Lang.Get("Lang.Info.UnFreezeBeforeCapture"));
            }

        }

        private void GotoEasiNote()
        {
            // Asks the other application to activate, then minimizes this window.
            EC.Communication.SendActivateEn5Message();
            SystemCommands.MinimizeWindow(Application.Current.MainWindow);
        }

        private void ResetCameraView()
        {
            // Fits whichever slide is current if it is a TransformSlide, then clears ink on the
            // camera slide.
            this.ResetViewToUniform();
            this.ClearAllInk(EC.BoardApi.Board.GetCameraSlide());
        }

        private void CaptureImage()
        {
            var cameraInfo     = EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera;
            var cameraInstance = EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance;
            // SC07 cameras take a still image through the device's own still-capture path. The
            // other cameras capture through the image service.
            if (cameraInstance.IsFreeze == false)
            {
                // Sc07摄像头单独处理
                if (cameraInfo.IsSpecificVelsatecCamera(VelsatecCameraType.SC07))
                {
                    // With no video frame yet, a capture-failed message is shown. When still
                    // capture is unavailable, the method returns without any message.
                    if (cameraInstance.HasVideoFrame == false)
                    {
                        EC.BoardApi.RaiseNotifyMessage(Lang.Get("Lang.Error.CaptureFailed"));
                    }
                    else if (cameraInstance.Camera.CanCaptureStillImage)
                    {
                        // Raises the capturing event before starting the still capture, so
                        // listeners are notified before the image arrives.
                        EC.ImageApi.RaiseImageCapturing();
                        cameraInstance.Camera.CaptureStillImageAsync();
                    }

                    return;
                }
                else
                {
                    EC.ImageApi.CaptureImage();
                }
            }
            else
            {
                EC.BoardApi.RaiseNotifyMessage(Lang.Get("Lang.Info.UnFreezeBeforeCapture"));
            }

        }

        private void FreezeCamera()
        {
            // Freezing detaches the camera instance from its presenter; the event is reported only
            // when a preview element exists. UnFreezeCamera reattaches it and reports its event
            // even when the element is null.
            if (EC.CameraApi.DeviceViewModel?.MainPreViewElement != null)
            {
                EC.CameraApi.DeviceViewModel.MainPreViewElement.CameraInstance?.LooseConnectToPresenter();
                EC.EventReporter.ReportEvent("tb_lockFrame");
            }
        }

        private void UnFreezeCamera()
        {
            EC.CameraApi.DeviceViewModel.MainPreViewElement?.CameraInstance?.ConnectToPresenter();
            EC.EventReporter.ReportEvent("tb_unlockFrame");
        }

        private void ClearAllInk(Slide slide)
        {
            // A null slide is ignored, while a slide that is not on the board throws
            // ArgumentOutOfRangeException.
            if (slide == null) return;

            if (!EC.BoardApi.Slides.Contains(slide))
            {
                throw new ArgumentOutOfRangeException(nameof(slide), "给定的Slide不存在Board中");
            }

            // Copies the inks into a list before removing them. The remove operation is recorded
            // on the undo stack first, so Undo can restore the same elements. A slide with no ink
            // records nothing.
            List<Ink> inks = slide.Elements.OfType<Ink>().ToList();
            if (inks.Any())
            {
                EC.UndoRedo.CurrentUndoRedo.Insert(new RemoveElementsOperation(slide, inks));
                slide.Remove(inks);
            }
        }

        private void ResetViewToUniform()
        {
            var cameraSlide = EC.BoardApi.Board.CurrentSlide as TransformSlide;
            // Fits the slide around its first non-ink element. If the slide holds only ink, that
            // element is null.
            cameraSlide?.MakeSlideAdaptToBoard(cameraSlide.Elements.FirstOrDefault(x => !(x is Ink)));
        }

        private void ToHardpenMode()
        {
            Modes.SwitchMode(Modes.PenMode);
        }

        private void InsertIntoEasiNote()
        {
            // 选中的图片
            var pictures = EC.ImageApi.ImagesViewModel.Images.Where(x => x.IsSelected).ToList();
            // The selection count is reported before the insert check, so it is reported even when
            // the insert is refused.
            EC.EventReporter.ReportEvent("tb_exportToEasiNote", pictures.Count.ToString());

            var error = CommandHelper.CanInsertIntoEasiNote();
            if (!error.NoError)
            {
                // Shows the error with a single Ok button and stops without sending.
                EC.CameraNotification.ShowNotificationAsync(
                    error.ErrorText,
                    Lang.Get("Lang.NotiCaption"), true, Sytazo.Windows.Notifications.MessageCommand.Ok);
                return;
            }

            // 发送至易互动
            if (pictures.Any())
            {
                // Sends each selected image's original path; with nothing selected, nothing is
                // sent.
                EC.Communication.SendImageToEasinote(pictures.Select(x => x.OriginalImagePath).ToList());
            }
        }
    }
}
