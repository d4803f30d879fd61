// Stand-in for the maker's image rectification helper program, which hosts a native denoise SDK: only the members EasiCamera calls; there is no SDK here, so denoise is not supported.
using System.Threading.Tasks;

namespace ImageRectificationRemoting
{
    public interface IRectificationSdk
    {
        bool CheckDenoiseSupported();
    }

    public class RectificationSdk : IRectificationSdk
    {
        public bool CheckDenoiseSupported() => false;
    }

    public static class Program
    {
        /// <summary>
        /// The helper is started with "--pipe-name NAME"; with no SDK to host it ends at once.
        /// </summary>
        public static void Main(string[] args)
        {
        }
    }
}

namespace ImageRectificationRemoting.Remoting
{
    public interface IIpcLifeCycle
    {
        Task ExitAsync();
    }

    public class RectificationLifeCycle : IIpcLifeCycle
    {
        public Task ExitAsync() => Task.CompletedTask;
    }
}
