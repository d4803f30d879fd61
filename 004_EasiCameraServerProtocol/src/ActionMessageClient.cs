namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// Client of receiving action message.
    /// </summary>
    public class ActionMessageClient : MessageServiceBase
    {
    }
}
