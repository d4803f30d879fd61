/*
 * Declares the cdecl entry points of the native player library and the callback delegates it
 * invokes, keyed by the id that Create returns. InvokeWithDllProtection logs a missing library to
 * standard error instead of throwing, then returns default(T). For int results that is 0.
 * HRESULT.Check turns a failing HRESULT into the matching .NET exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace MfxPlayer
{
    /// <summary>
    /// Class to encapsulate native Windows API calls
    /// </summary>
    internal static class NativeMethods
    {
        private const string DllName = "MfxPlayerNative.dll";
        
        // define callback delegate
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RenderCallback(IntPtr surface);

        /// <summary>
        /// Cdecl on the delegates must match how the native library calls the pointers it receives.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ConnectionStatusChangedCallback(int status);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Create(RenderCallback renderCallback);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Destory(int id);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Init(int id);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetSize(int id, Int32 width, Int32 height);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Cleanup(int id);

        /// <summary>
        /// With no CharSet given, url marshals as an ANSI string; the two ints carry TransportType
        /// and DecodeMode codes.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Play(int id, string url, int transportType, int decodeMode);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Stop(int id);

        /// <summary>
        /// AddRef and ReleaseRef take the surface pointer from RenderCallback, not a player id.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddRef(IntPtr pSurface);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReleaseRef(IntPtr pSurface);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetConnectionStatusChangedCallback(int id, ConnectionStatusChangedCallback connectionStatusChangedCallback);

        //helper exception handling method
        public static void InvokeWithDllProtection(Action action)
        {
            // Wrapping the action in a Func returning 0 lets both overloads share one catch.
            InvokeWithDllProtection<int>(() =>
                {
                    action();
                    return 0;
                });            
        }

        public static T InvokeWithDllProtection<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (DllNotFoundException ex)
            {
                Console.Error.WriteLine("Exception message:" + ex.Message);
            }
            return default(T);
        }
    }

    public static class HRESULT
    {
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void Check(int hr)
        {
            // Returns without effect for hr of zero or above and throws for any negative value.
            Marshal.ThrowExceptionForHR(hr);
        }

    }

}
