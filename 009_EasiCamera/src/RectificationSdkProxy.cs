/*
 * Asks a separate rectification process, over named-pipe IPC, whether denoise is supported. It
 * starts that process with one pipe name and starts its own IPC server on a second name. It then
 * connects to the child, calls the SDK through a generated proxy and asks the child to exit
 * without waiting.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using dotnetCampus.Ipc.CompilerServices.GeneratedProxies;
using dotnetCampus.Ipc.Pipes;
using ImageRectificationRemoting;
using ImageRectificationRemoting.Remoting;

namespace EasiCamera
{
    public static class RectificationSdkProxy
    {
        public static async Task<bool> CheckDenoiseSupported()
        {
            // 确定进程的路径
            var exePath = typeof(IRectificationSdk).Assembly.Location;
            // 随机生成一个管道名给进程使用
            var ipcPipeName = $"EasiCamera-{Guid.NewGuid():N}";
            // 当前进程随机生成一个管道名给子进程链接来获取IPC连接
            var ipcClientPipeName = $"EasiCamera-{Guid.NewGuid():N}";

            // 启动子进程
            var info = new ProcessStartInfo()
            {
                FileName = exePath,
                Arguments = "--pipe-name " + ipcPipeName,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            Process.Start(info);

            // 启动服务端IPC
            var ipcProvider = new IpcProvider(ipcClientPipeName);
            ipcProvider.StartServer();

            // 等待进行链接通讯管道
            var peerProxy = await ipcProvider.GetAndConnectToPeerAsync(ipcPipeName);

            // 等到OK过后，即可开始如调用类型一样进行通讯
            await Task.Delay(TimeSpan.FromMilliseconds(33));

            var sdk = GeneratedIpcFactory.CreateIpcProxy<IRectificationSdk, RectificationSdk>(ipcProvider, peerProxy);

            var result = sdk.CheckDenoiseSupported();

            var lifeCycle = GeneratedIpcFactory.CreateIpcProxy<IIpcLifeCycle, RectificationLifeCycle>(ipcProvider, peerProxy);

            // The exit request is not awaited, so the result comes back without waiting for the
            // child to shut down.
            _ = lifeCycle.ExitAsync();
            return result;
        }
    }
}
