// Stand-in for the maker's Sytazo.Configurations: the application's settings file, kept as the XML
// file of Sytazo.Configuration.Configurator.
using Sytazo.Configuration;

namespace Sytazo.Configurations
{
    /// <summary>
    /// Reads the file when it exists and writes an empty one otherwise.
    /// </summary>
    public class AppConfigurator : Configurator
    {
        public AppConfigurator(string path) : base(path, null, true)
        {
        }
    }
}

namespace Sytazo.Configurations.Core
{
    public class ConfigurationFactory
    {
        private readonly string _path;

        private ConfigurationFactory(string path)
        {
            _path = path;
        }

        public static ConfigurationFactory FromFile(string path)
        {
            return new ConfigurationFactory(path);
        }

        public AppConfigurator CreateAppConfigurator()
        {
            return new AppConfigurator(_path);
        }
    }
}
