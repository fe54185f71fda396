/*
 * Settings contract holding admin and email credentials, an email toggle stored as a string, and a
 * per-project connection lookup.
 */
namespace AIAgentServer.Helpers
{
    public interface IUserOption
    {
        string AdminPasswd { get; set; }
        string EmailFrom { get; set; }
        string EmailPassword { get; set; }
        string EmailEnabled { get; set; }
        void InitializeAppSettings();
        string GetConnectionSettings(string project);
    }
}
