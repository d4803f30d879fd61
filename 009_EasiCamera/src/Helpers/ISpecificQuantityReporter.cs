/*
 * Contract for reporting a single event that is identified by a string id.
 */
namespace EasiCamera.Helpers
{
    public interface ISpecificQuantityReporter
    {
        void ReportEvent(string eventId);
    }
}
