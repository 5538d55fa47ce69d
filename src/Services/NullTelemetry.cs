/*
 * Telemetry implementation that does nothing: every submit overload and SubmitException discard
 * their arguments. Callers can report unconditionally when no real client is in use.
 */
using System.Collections.Generic;

namespace MessageCenterUI.Services
{
    class NullTelemetry : ITelemetry
    {
        public NullTelemetry()
        {
        }

        public void Submit(TelemetryDataPointName dataPointName)
        {
        }

        public void Submit(TelemetryDataPointName dataPointName, string attributeName, string attributeValue)
        {
        }

        public void Submit(TelemetryDataPointName dataPointName, IEnumerable<(string Name, string Value)> attributeNameValuePairs)
        {
        }

        public void SubmitException(System.Exception exception)
        {
        }
    }
}
