/*
 * Posts telemetry events, optionally with a value, caches an event id to a file, and reports
 * exceptions with added context through tips and context strings.
 */
using System;

namespace EasiCamera
{
    public interface IMyouService
    { 
        void PostEventAsync(string eventId);

        void PostEventAsync(string eventId, string eventValue);

        void SaveCacheFile(string eventId);

        void PostException(UnhandledExceptionEventArgs args);

        void PostException(Exception exception);

        void PostException(Exception exception, string tips);

        void PostException(Exception exception, string tips, string context);
    }
}
