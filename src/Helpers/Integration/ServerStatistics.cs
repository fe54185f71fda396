namespace AIAgentServer.Helpers.Integration
{
    /// <summary>
    /// Body of the server statistics endpoint: per server, one row per time slot.
    /// </summary>
    public class ServerStatistics
    {
        public int Pcode { get; set; }
        public List<ServerStatistic> servers { get; set; } = new List<ServerStatistic>();
    }

    public class ServerStatistic
    {
        public int oid { get; set; }
        public List<ServerTimeData> timeData { get; set; } = new List<ServerTimeData>();
    }

    public class ServerTimeData
    {
        public long time { get; set; }
        public double cpu_avg { get; set; }
        public double cpu_max { get; set; }
        public double memory_pused { get; set; }
        public double trafficIn { get; set; }
        public double trafficOut { get; set; }
    }
}
