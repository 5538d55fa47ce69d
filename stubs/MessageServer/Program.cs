// Working replacement for the maker's message server, which can't be had here.
// Usage: MessageServer <prefix, such as http://127.0.0.1:5080/> <data file>
// Answers GET <prefix>messages, with the user identity JSON as body, by {"messages": [...], "revokedMessageIds": [...]}
// from the data file (read at each request); given ?last_check_time=, only the messages dated after it.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

if (args.Length != 2)
{
    Console.Error.WriteLine("Usage: MessageServer <prefix, such as http://127.0.0.1:5080/> <data file>");
    return 2;
}

var dataFile = args[1];
using var listener = new HttpListener();
listener.Prefixes.Add(args[0]);
listener.Start();
Console.WriteLine($"Serving {dataFile} at {args[0]}messages");

while (true)
{
    var context = listener.GetContext();
    var (status, body) = (500, "{}");
    try
    {
        (status, body) = Answer(context.Request);
    }
    catch (Exception ex)
    {
        Console.Error.WriteLine($"Error answering {context.Request.RawUrl}: {ex.Message}");
    }
    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.RawUrl} -> {status}");
    var bytes = Encoding.UTF8.GetBytes(body);
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}

(int Status, string Body) Answer(HttpListenerRequest request)
{
    if (request.HttpMethod != "GET" || request.Url!.AbsolutePath.TrimEnd('/') != "/messages")
    {
        return (404, "{}");
    }

    using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
    var identity = JsonNode.Parse(reader.ReadToEnd())!;
    Console.WriteLine($"User identity: product {identity["Product"]}, locale {identity["Locale"]}");

    var since = HttpUtility.ParseQueryString(request.Url.Query)["last_check_time"];
    var lastCheckTime = since == null ? (DateTimeOffset?)null : DateTimeOffset.Parse(since, CultureInfo.InvariantCulture);

    var data = JsonNode.Parse(File.ReadAllText(dataFile))!;
    var messages = (data["messages"]?.AsArray() ?? [])
        .Where(m => lastCheckTime == null || m!["date"]?.GetValue<DateTimeOffset>() > lastCheckTime)
        .Select(m => m!.DeepClone());
    var response = new JsonObject
    {
        ["messages"] = new JsonArray([.. messages]),
        ["revokedMessageIds"] = data["revokedMessageIds"]?.DeepClone() ?? new JsonArray(),
    };
    return (200, response.ToJsonString());
}
