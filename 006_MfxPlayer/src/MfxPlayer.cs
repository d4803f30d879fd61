/*
 * Shows a natively decoded video stream in a WPF control. The constructor creates a native player,
 * keeps its integer id and gives it two delegates: one per frame surface and one per connection
 * change. Each surface is reference-counted, then drawn on the UI thread through a D3DImage back
 * buffer. Play and Stop call native code on pool threads. Cleanup zeroes the id before destroying
 * the native player and detaching the back buffer on the dispatcher.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.ComponentModel;
namespace MfxPlayer
{
    public partial class MfxPlayer : UserControl
    {
        public event ConnectionStatusChanged OnConnectionStatusChanged;

        /// <summary>
        /// Values 0, 1 and 2 match the native codes mapped in the status callback; Unknown covers
        /// every other code.
        /// </summary>
        public enum ConnectionStatus
        {
            Unknown = -1,
            Connecting = 0,
            Connected,
            Disconnected
        }
        public delegate void ConnectionStatusChanged(ConnectionStatus status);

        private bool IsInDesignMode
        {
            get
            {
                return DesignerProperties.GetIsInDesignMode(this);
            }
        }

        public MfxPlayer()
        {
            InitializeComponent();

            // Holding the delegates in instance fields keeps them reachable while native code
            // holds the pointers passed below.
            this._renderCallback += Render;
            this._connectionStatusChangedCallback += MfxPlayer__connectionStatusChangedCallback;
            try
            {
                // In the designer no native player is created, so _playerId stays 0.
                if (!this.IsInDesignMode)
                {
                    _playerId = NativeMethods.Create(_renderCallback);
                    NativeMethods.Init(_playerId);
                    NativeMethods.SetConnectionStatusChangedCallback(_playerId, this._connectionStatusChangedCallback);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ex");
            }
        }

        /// <summary>
        /// Nothing here marshals to the dispatcher, so handlers run on the native caller's thread;
        /// for example, status 1 raises Connected and 5 raises Unknown.
        /// </summary>
        void MfxPlayer__connectionStatusChangedCallback(int status)
        {
            if (OnConnectionStatusChanged != null)
            {
                ConnectionStatus nStatus;
                switch (status)
                {
                    case 0:
                        nStatus = ConnectionStatus.Connecting;
                        break;
                    case 1:
                        nStatus = ConnectionStatus.Connected;
                        break;
                    case 2:
                        nStatus = ConnectionStatus.Disconnected;
                        break;
                    default:
                        nStatus = ConnectionStatus.Unknown;
                        break;
                }

                OnConnectionStatusChanged(nStatus);
            }
        }

        ~MfxPlayer()
        {
        }

        private TimeSpan _lastRender;
        private bool _lastVisible;
        private int _playerId;
        private event NativeMethods.RenderCallback _renderCallback;
        private event NativeMethods.ConnectionStatusChangedCallback _connectionStatusChangedCallback;

        private void Render(IntPtr pSurface)
        {
            // AddRef keeps the surface alive until the queued action runs; that action always ends
            // with the matching ReleaseRef, shown or not.
            NativeMethods.InvokeWithDllProtection(() => NativeMethods.AddRef(pSurface));

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A frame is skipped while the front buffer is lost, after Cleanup has nulled the
                // image, or for a null surface.
                if (_d3dImage != null && _d3dImage.IsFrontBufferAvailable && pSurface != IntPtr.Zero)
                {
                    _d3dImage.Lock();

                    _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, pSurface);
                    _d3dImage.AddDirtyRect(new Int32Rect(0, 0, _d3dImage.PixelWidth, _d3dImage.PixelHeight));

                    _d3dImage.Unlock();
                }

                NativeMethods.ReleaseRef(pSurface);
            }));
        }

        public void SetMfxPlayerSize(Int32 width, Int32 height)
        {
            NativeMethods.InvokeWithDllProtection(() => NativeMethods.SetSize(_playerId, width, height));
        }


        public enum TransportType
        {
            Auto = 0,
            Tcp,
            Udp
        }

        public enum DecodeMode
        {
            Auto = 0,
            Software,
            Hardware_Intel,
            Hardware_Nvidia
        }

        /// <summary>
        /// Returns at once; enum values pass as integer codes, e.g. Udp as 2 and Hardware_Nvidia as
        /// 3.
        /// </summary>
        public void Play(string url, TransportType transportType, DecodeMode decodeMode)
        {
            Task.Run(() =>
            {
                NativeMethods.InvokeWithDllProtection(() => NativeMethods.Play(_playerId, url, (int)transportType, (int)decodeMode));
            });
        }

        public void Stop()
        {
            Task.Run(() =>
            {
                NativeMethods.InvokeWithDllProtection(() => NativeMethods.Stop(_playerId));
            });
        }


        public void Close()
        {
            this.Cleanup();
        }

        private void UninitializeRendering()
        {
            this.Cleanup();
        }

        private void Cleanup()
        {
            NativeMethods.InvokeWithDllProtection(() =>
            {
                // Zeroing the field first makes later calls pass 0, while the task below still
                // tears down the old player by its real id.
                int playerId = _playerId;
                _playerId = 0;

                Task.Run(() =>
                {
                    // Cleanup runs before Destory, both on a pool thread so the caller is not
                    // blocked.
                    NativeMethods.Cleanup(playerId);
                    NativeMethods.Destory(playerId);
                });

                // D3DImage belongs to the UI thread; nulling it here makes pending Render actions
                // skip drawing.
                this.Dispatcher.BeginInvoke(new Action(()=>{
                    if (_d3dImage != null)
                    {
                        _d3dImage.Lock();
                        _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                        _d3dImage.Unlock();
                        _d3dImage = null;
                    }
                }));
            });
        }

        public D3DImage Source
        {
            get { return this._d3dImage; }
        }
    }
}
