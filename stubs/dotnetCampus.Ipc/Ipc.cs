// Stand-in for dotnetCampus.Ipc (IPC over named pipes): only the members EasiCamera calls; it opens no pipe, and a proxy calls the contract's implementation in this process.
using System.Threading.Tasks;

namespace dotnetCampus.Ipc.Pipes
{
    /// <summary>
    /// One end of the IPC, known to its peers by its pipe name.
    /// </summary>
    public class IpcProvider
    {
        public IpcProvider(string pipeName)
        {
        }

        public void StartServer()
        {
        }

        public Task<PeerProxy> GetAndConnectToPeerAsync(string peerName)
        {
            return Task.FromResult(new PeerProxy());
        }
    }

    /// <summary>
    /// The other end of a connection.
    /// </summary>
    public class PeerProxy
    {
    }
}

namespace dotnetCampus.Ipc.CompilerServices.GeneratedProxies
{
    using dotnetCampus.Ipc.Pipes;

    public static class GeneratedIpcFactory
    {
        public static TContract CreateIpcProxy<TContract, TImplementation>(IpcProvider provider, PeerProxy peer)
            where TImplementation : TContract, new()
        {
            return new TImplementation();
        }
    }
}
