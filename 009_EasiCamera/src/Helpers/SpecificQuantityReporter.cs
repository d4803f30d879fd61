/*
 * Throttles event reporting per event ID. The first call reports the event and stores 0; later
 * calls count up and report again each time the count reaches a multiple of 10. Reports therefore
 * happen on calls 1, 11, 21 and so on.
 */
using System.Collections.Concurrent;

namespace EasiCamera.Helpers
{
    class SpecificQuantityReporter : ISpecificQuantityReporter
    {
        private const int IntervalCount = 10;

        private ConcurrentDictionary<string, int> _counters = new ConcurrentDictionary<string, int>();

        public void ReportEvent(string eventId)
        {
            if (_counters.ContainsKey(eventId))
            {
                var count = _counters[eventId] + 1;
                if (count % IntervalCount == 0)
                {
                    EC.EventReporter.ReportEvent(eventId);
                }

                _counters[eventId] = count;
            }
            else
            {
                _counters.TryAdd(eventId, 0);
                EC.EventReporter.ReportEvent(eventId);
            }
        }
    }
}
