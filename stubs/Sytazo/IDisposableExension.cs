// Stand-in for the maker's Sytazo.IDisposableExension: a disposable that may end with an animation.
namespace Sytazo
{
    public interface IDisposableExension
    {
    }
}
