/*
 * Lists the application kinds a session reports, with zero meaning unknown.
 */
namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// 应用标识
    /// </summary>
    public enum AppFlag
    {
        Unknow = 0,
        VelsatecLink = 1,
        EasiCamera = 2,
    }
}
