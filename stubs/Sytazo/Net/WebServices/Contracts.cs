// Stand-in for the maker's Sytazo.Net.WebServices contracts: API monitoring and event reports.
namespace Sytazo.Net.WebServices.Monitors
{
    /// <summary>
    /// Marks a reply that the API monitor may log.
    /// </summary>
    public interface IApiMonitorResponse
    {
    }
}

namespace Sytazo.Net.WebServices.EventReport
{
    public interface IEventReporter
    {
        void ReportEvent(string eventId);

        void ReportEvent(string eventId, string value);
    }
}
