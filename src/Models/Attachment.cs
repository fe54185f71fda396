/*
 * Holds one attachment record as optional strings: id, creator, file name, size and two dates.
 */
namespace AIAgentServer.Models;

public class Attachment
{
    public string? Id { get; set; }
    public string? CREATOR { get; set; }
    public string? FILE_NAME { get; set; }
    public string? FILE_SIZE { get; set; }
    public string? CREATED_DATE { get; set; }
    public string? UPDATED_DATE { get; set; }
}
