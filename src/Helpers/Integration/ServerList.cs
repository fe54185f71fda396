namespace AIAgentServer.Helpers.Integration
{
    /// <summary>
    /// Body of the server list endpoint of a server (SMS) project.
    /// </summary>
    public class ServerList
    {
        public int Pcode { get; set; }
        public string Pname { get; set; }
        public string Timezone { get; set; }
        public string RegionName { get; set; }
        public List<ServerValue> Values { get; set; } = new List<ServerValue>();
    }

    public class ServerValue
    {
        public int Oid { get; set; }
        public bool IsActive { get; set; }
        public string OsStatus { get; set; }
    }

    /// <summary>
    /// Values is the raw per-server object as text; the client fills CpuUsageList from it.
    /// </summary>
    public class ServerCpuUsageList
    {
        public string Pname { get; set; }
        public string Values { get; set; }
        public List<CpuValue> CpuUsageList { get; set; } = new List<CpuValue>();
    }
}
