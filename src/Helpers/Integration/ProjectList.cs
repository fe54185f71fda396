namespace AIAgentServer.Helpers.Integration
{
    /// <summary>
    /// Body of the account-level projects endpoint.
    /// </summary>
    public class ProjectList
    {
        public List<Project> Data { get; set; } = new List<Project>();
    }

    /// <summary>
    /// ProductType is "APM" or "SMS"; ApiToken is the project's own token.
    /// </summary>
    public class Project
    {
        public int ProjectCode { get; set; }
        public string ProjectName { get; set; }
        public string ProductType { get; set; }
        public string ApiToken { get; set; }
    }
}
