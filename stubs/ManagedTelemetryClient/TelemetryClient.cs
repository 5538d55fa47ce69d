// Stand-in for the maker's telemetry client, whose service is not rebuilt here:
// it accepts every session and writes each data point with its attributes to standard error.
namespace ManagedTelemetryClient;

public static class TelemetryProduct
{
    public enum Product
    {
        JAWSProduct,
    }
}

public class TelemetryClient
{
    public static TelemetryClient Instance { get; } = new();

    public int Initialize(TelemetryProduct.Product product)
    {
        Console.Error.WriteLine($"Telemetry: session started for {product}");
        return 0;
    }

    public void Uninitialize()
    {
        Console.Error.WriteLine("Telemetry: session ended");
    }
}

public class TelemetryAttribute(string name, string value)
{
    public string Name { get; } = name;
    public string Value { get; } = value;
}

public static class TelemetryDataPoint
{
    public static void Submit(string name) => Submit(name, []);

    public static void Submit(string name, List<TelemetryAttribute> attributes)
    {
        Console.Error.WriteLine($"Telemetry: {name} {string.Join(", ", attributes.Select(a => $"{a.Name}={a.Value}"))}");
    }
}
