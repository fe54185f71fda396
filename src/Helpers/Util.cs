using System.Globalization;
using System.Text;
using System.Text.Json;

namespace AIAgentServer.Helpers;

/// <summary>
/// Shared helpers and status enums, imported with <c>using static</c>.
/// </summary>
public static class Util
{
    public enum TestStatus { 미수행, 성공, 실패, 제외 }

    public enum TuningStatus { 조치자지정, 조치중, 조치완료, 재결함, 확인완료, 조건부확인완료 }

    public enum AlertLevel { Normal, Warn, Critical }

    /// <summary>
    /// Local "yyyy-MM-dd HH:mm:ss" time to Unix seconds.
    /// </summary>
    public static long ConvertToUnixTimestamp(string dateTime)
    {
        var local = DateTime.ParseExact(dateTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        return new DateTimeOffset(local).ToUnixTimeSeconds();
    }

    public static string EncodeMessageToBase64(string message)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(message ?? string.Empty));
    }

    public static string DecodeMessageFromBase64(string base64)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? string.Empty));
    }

    /// <summary>
    /// The project_name of every project in a metric summary payload, in order.
    /// </summary>
    public static List<string> ExtractAllProjectNames(string summaryJson)
    {
        using var document = JsonDocument.Parse(summaryJson);
        return document.RootElement.GetProperty("projects").EnumerateArray()
            .Select(p => p.GetProperty("project_name").GetString())
            .ToList();
    }

    public static List<T> TakeLastItems<T>(List<T> list, int count)
    {
        return list.Skip(Math.Max(0, list.Count - count)).ToList();
    }
}
