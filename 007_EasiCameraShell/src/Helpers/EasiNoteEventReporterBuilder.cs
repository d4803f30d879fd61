using EasiCamera.Business;
using Sytazo.Net.WebServices.EventReport;

namespace EasiCamera.Shell
{
    /// <summary>
    /// Makes the event reporter the program reports usage events through.
    /// </summary>
    public static class EasiNoteEventReporterBuilder
    {
        public static IEventReporter GetEasiCameraEventReporter()
        {
            return new EventReporter();
        }
    }
}
