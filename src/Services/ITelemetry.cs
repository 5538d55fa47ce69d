/*
 * Lists the telemetry data point kinds and submits one with no attributes, a single name-value
 * attribute, or a sequence of pairs.
 */
namespace MessageCenterUI.Services;

public enum TelemetryDataPointName
{
    Session,
    Navigation,
    Crash,
    Engagement,
}

public interface ITelemetry
{
    void Submit(TelemetryDataPointName dataPointName);
    void Submit(TelemetryDataPointName dataPointName, string attributeName, string attributeValue);
    void Submit(TelemetryDataPointName dataPointName, IEnumerable<(string Name, string Value)> attributeNameValuePairs);
}
