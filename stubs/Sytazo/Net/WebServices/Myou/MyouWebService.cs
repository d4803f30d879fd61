// Stand-in for the maker's Sytazo.Net.WebServices.Myou client of its usage-analytics service, which is
// not here: it sends nothing.
using System.Collections.Generic;

namespace Sytazo.Net.WebServices.Myou
{
    public class MyouWebService
    {
        public void SetAppId(string appId)
        {
        }

        public void SetTarget(string deviceId, Dictionary<string, object> properties)
        {
        }

        public void ReportEvent(string eventKey)
        {
        }

        public void ReportEvent(string eventKey, string eventValue)
        {
        }

        public void ReportEventImmediately(string eventKey)
        {
        }

        public void ReportEventImmediately(string eventKey, string eventValue)
        {
        }
    }
}
