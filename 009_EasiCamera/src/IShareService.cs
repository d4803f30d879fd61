/*
 * Publish takes files and a cancellation token, returns success as a bool and gives back a url
 * through an out parameter.
 */
using System.Collections.Generic;
using System.Threading;

namespace EasiCamera
{
    public interface IShareService
    {
        string CacheQrCodeImagePath { get; set; }

        bool Publish(List<string> files, CancellationToken cancellationToken, out string url);
    }
}
