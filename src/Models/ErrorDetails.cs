/*
 * Pairs a status code with a message and renders both as JSON text.
 */
using System.Text.Json;

namespace AIAgentServer.Models;

public class ErrorDetails
{
    public int StatusCode { get; set; }
    public string? Message { get; set; }

    public override string ToString() => JsonSerializer.Serialize(this);
}
