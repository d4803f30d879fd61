/*
 * Forwards analytics events to one static MyouWebService, which the static constructor sets up
 * once per process. That setup gives it an app id and a target keyed by the hardware device id
 * MD5, carrying the app version and primary screen size. The overloads that take a key, or a key
 * and a string value, map to the service methods of the same names. The generic and dictionary
 * overloads have empty bodies and send nothing.
 */
using System;
using System.Collections.Generic;
using Sytazo.Net.WebServices.EventReport;
using Sytazo.Net.WebServices.Myou;
using Myou;
using WPFMediaKit.DirectShow;

namespace EasiCamera.Business
{
    public class EventReporter : IEventReporter
    {
        private static readonly MyouWebService MyouWebService;

        /// <summary>
        /// Runs once, before the class is first used, so every EventReporter instance shares this
        /// single configured service.
        /// </summary>
        static EventReporter()
        {
            MyouWebService = new MyouWebService();
            MyouWebService.SetAppId("YOUR_APP_ID");
            // SysResolution is formatted as width, " * ", height and a trailing space. For
            // example, a 1920 by 1080 primary screen gives "1920 * 1080 ".
            MyouWebService.SetTarget(MyouService.HardwareInfo.DeviceidMd5, new Dictionary<string, object>()
            {
                {"AppVersion",EC.Info.Version },
                {"SysResolution",string.Format("{0} * {1} ", System.Windows.SystemParameters.PrimaryScreenWidth,System.Windows.SystemParameters.PrimaryScreenHeight) }
            });
        }

        public void ReportEvent(string eventKey)
        {
            MyouWebService.ReportEvent(eventKey);
        }

        public void ReportEvent<T>(string eventId, T eventValue) where T : struct
        {
        }

        public void ReportEvent(string eventId, Dictionary<string, object> eventParams)
        {
        }

        public void ReportEventImmediately<T>(string eventId, T eventValue) where T : struct
        {
        }

        public void ReportEventImmediately(string eventId, Dictionary<string, object> eventParams)
        {
        }

        public void ReportEventImmediately(string eventKey)
        {
            MyouWebService.ReportEventImmediately(eventKey);
        }

        public void ReportEvent(string eventKey, string eventValue)
        {
            MyouWebService.ReportEvent(eventKey, eventValue);
        }

        public void ReportEventImmediately(string eventKey, string eventValue)
        {
            MyouWebService.ReportEventImmediately(eventKey, eventValue);
        }
    }
}
