// Stand-in for the maker's Sytazo.Composition modules: a module is started by calling Initialize;
// [Module] marks it.
using System;

namespace Sytazo.Composition
{
    public interface IModule
    {
        void Initialize();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleAttribute : Attribute
    {
    }
}
