/*
 * A single async operation that shows the login window.
 */
using System.Threading.Tasks;

namespace EasiCamera
{
    public interface IWindowManager
    {
        Task ShowLoginWindowAsync();
    }
}
