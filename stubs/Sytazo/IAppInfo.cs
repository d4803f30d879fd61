// Stand-in for the maker's Sytazo.IAppInfo: what the program tells about itself.
namespace Sytazo
{
    public interface IAppInfo
    {
        string Version { get; }

        string ProductName { get; }

        string this[string key] { get; }
    }
}
