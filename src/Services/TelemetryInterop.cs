/*
 * Reports data points to an external telemetry client for one session. The constructor initializes
 * the shared client instance and keeps it only when initialization returns zero. Every submit
 * returns early while no client is kept. All Submit overloads funnel into the one taking
 * name-value pairs, which adds a fixed prefix to the name. Dispose ends the session once by
 * submitting the elapsed time and uninitializing the client, and failures throughout are logged,
 * never thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagedTelemetryClient;
using FSLogging;

namespace MessageCenterUI.Services
{
    /// <summary>
    /// Provides telemetry functionality for MessageCenter using TelemetryClient.
    /// </summary>
    class TelemetryInterop : ITelemetry, IDisposable
    {
        /// <summary>
        /// Any other initialization result is logged in hexadecimal and leaves telemetry off.
        /// </summary>
        private const int S_OK = 0;
        private const string DataPointPrefix = "MessageCenter";

        private bool _disposed = false;
        private TelemetryClient _client;
        private DateTime _sessionStartTime = DateTime.MinValue;

        public TelemetryInterop()
        {
            StartSession();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Submission.
        public void Submit(TelemetryDataPointName dataPointName)
        {
            Submit(dataPointName, Enumerable.Empty<(string, string)>());
        }

        public void Submit(TelemetryDataPointName dataPointName, string attributeName, string attributeValue)
        {
            Submit(dataPointName, new[] { (attributeName, attributeValue) });
        }

        public void Submit(TelemetryDataPointName dataPointName, IEnumerable<(string Name, string Value)> attributeNameValuePairs)
        {
            if (_client == null)
                return;

            try
            {
                // Example: the Session data point is sent as MessageCenter.Session.
                var dataPointFullName = $"{DataPointPrefix}.{dataPointName}";

                // A null or empty attribute sequence submits the bare data point.
                if (attributeNameValuePairs == null || !attributeNameValuePairs.Any())
                {
                    TelemetryDataPoint.Submit(dataPointFullName);
                    return;
                }

                var attributes = new List<TelemetryAttribute>();
                foreach (var (name, value) in attributeNameValuePairs)
                {
                    // Nameless attributes are dropped with a warning, and a null value becomes an
                    // empty string. If every name is empty, the point is still sent with an empty
                    // attribute list.
                    if (string.IsNullOrEmpty(name))
                    {
                        Logging.FSLogWarning(
                            Logger.General,
                            "Skipping attribute with empty name");

                        continue;
                    }

                    attributes.Add(new TelemetryAttribute(name, value ?? ""));
                }

                TelemetryDataPoint.Submit(dataPointFullName, attributes);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error submitting telemetry: " + ex.Message);
            }
        }

        // IDispose interface/implementation.
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first, so the session stops at most
            // once.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose managed resources.
                StopSession();
            }

            _disposed = true;
        }

        // Session.
        private void StartSession()
        {
            try
            {
                Logging.FSLog(Logger.General, "Starting telemetry...");

                // Recorded before initialization is attempted, so the elapsed time runs from
                // construction.
                _sessionStartTime = DateTime.UtcNow;

                var client = TelemetryClient.Instance;

                int initResult = client.Initialize(TelemetryProduct.Product.JAWSProduct);

                if (initResult != S_OK)
                {
                    Logging.FSLog(Logger.General,
                        $"Could not initialize telemetry: 0x{initResult:X8}");

                    return;
                }

                _client = client;
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error starting telemetry: " + ex.Message);
            }
        }

        private void StopSession()
        {
            if (_client == null)
                return;

            try
            {
                // TotalMilliseconds is fractional. Example: disposing 90.5 ms after start sends
                // "90.5ms".
                var elapsed = DateTime.UtcNow - _sessionStartTime;

                // Sent before Uninitialize, while the client is still initialized.
                Submit(
                    TelemetryDataPointName.Session,
                    "InteractionTime",
                    $"{elapsed.TotalMilliseconds}ms");

                _client.Uninitialize();
            }
            catch (Exception ex)
            {
                Logging.FSLogError(
                    Logger.General,
                    "Error stopping telemetry: " + ex.Message);
            }
        }
    }
}
