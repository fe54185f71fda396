// Stand-in for the GitHub contents API: GET /repos/{owner}/{repo}/contents/{path} serves the file
// {GitHubRoot}/{owner}/{repo}/{path} as GitHub does (Base64 "content" in lines of 60 characters),
// a folder as the list of its entries, and 404 for a missing path.
using System.Text;

namespace StandIns;

public static class GitHubStandIn
{
    public static void Map(WebApplication app, IConfiguration settings)
    {
        app.MapGet("/repos/{owner}/{repo}/contents/{**path}", (string owner, string repo, string? path) =>
        {
            var root = Path.GetFullPath(Path.Combine(settings["GitHubRoot"] ?? "github", owner, repo));
            var full = Path.GetFullPath(Path.Combine(root, path ?? ""));
            if (!full.StartsWith(root) || (!File.Exists(full) && !Directory.Exists(full)))
            {
                return Results.Json(new { message = "Not Found", status = "404" }, statusCode: 404);
            }

            if (Directory.Exists(full))
            {
                // Entries carry only name, path and type, where GitHub also gives sha, size and
                // URLs.
                return Results.Json(Directory.EnumerateFileSystemEntries(full).Order().Select(e => new
                {
                    name = Path.GetFileName(e),
                    path = Path.GetRelativePath(root, e).Replace('\\', '/'),
                    type = Directory.Exists(e) ? "dir" : "file"
                }));
            }

            var bytes = File.ReadAllBytes(full);
            var base64 = Convert.ToBase64String(bytes);
            var lines = new StringBuilder();
            for (int i = 0; i < base64.Length; i += 60) lines.Append(base64, i, Math.Min(60, base64.Length - i)).Append('\n');
            // GitHub's file answer also has sha and URL fields, absent here.
            return Results.Json(new
            {
                type = "file",
                encoding = "base64",
                size = bytes.Length,
                name = Path.GetFileName(full),
                path = path,
                content = lines.ToString()
            });
        });
    }
}
