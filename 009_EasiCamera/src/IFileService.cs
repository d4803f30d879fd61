/*
 * Single cleanup entry point for the resources the file service holds.
 */
namespace EasiCamera
{
    public interface IFileService
    { 
        void CleanResource();
    }
}
