namespace StandIns;

/// <summary>Starts every stand-in of AIAgentServer's outside parts in one process (see StandInHost).</summary>
public static class Program
{
    public static void Main(string[] args) => StandInHost.Build(args).Run();
}
