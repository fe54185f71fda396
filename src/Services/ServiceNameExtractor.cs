using System.Text.RegularExpressions;

namespace AIAgentServer.Services;

/// <summary>
/// Finds the service a trace or file belongs to from a name such as UserService, user-service or
/// user_service in the file path or the trace.
/// </summary>
public class ServiceNameExtractor : IServiceNameExtractor
{
    private static readonly Regex ServiceToken = new(@"^(?<name>[A-Za-z][A-Za-z0-9]*?)[-_]?[Ss]ervice$");

    public string ExtractServiceName(string stackTrace, string? filePath = null)
    {
        var tokens = Regex.Split(filePath ?? string.Empty, @"[/\\.]")
            .Concat(Regex.Split(stackTrace ?? string.Empty, @"[^A-Za-z0-9_-]+"));

        foreach (var token in tokens)
        {
            var match = ServiceToken.Match(token);
            if (match.Success)
            {
                // UserService, user-service and user_service all give "user-service".
                var words = Regex.Replace(match.Groups["name"].Value, "(?<=[a-z0-9])(?=[A-Z])", "-").Replace('_', '-');
                return words.ToLowerInvariant() + "-service";
            }
        }

        return "unknown-service";
    }

    public string GetDomainContext(string serviceName)
    {
        var name = (serviceName ?? string.Empty).ToLowerInvariant();
        return name.EndsWith("-service") ? name[..^"-service".Length] : name;
    }
}
