/*
 * Splits a metric file's name, extension dropped, at its first underscore into project code and
 * upper-cased metric: 5001_net_in.csv gives 5001 and NET_IN.
 */
namespace AIAgentServer.Helpers.MetricTrend
{
    /// <summary>
    /// Metric files are named {Whatap project code}_{metric}.csv, for example 5001_CPU.csv or
    /// 5001_NETWORK-IN.csv.
    /// </summary>
    public static class MetricFileNameParser
    {
        public static (string projectName, string metricName) Parse(string filePath)
        {
            var name = Path.GetFileNameWithoutExtension(filePath);
            var separator = name.IndexOf('_');
            // Both parts must be non-empty: _CPU, 5001_ and names without an underscore throw.
            if (separator <= 0 || separator == name.Length - 1)
            {
                throw new FormatException($"메트릭 파일 이름은 {{프로젝트코드}}_{{메트릭}}.csv 형식이어야 합니다: {Path.GetFileName(filePath)}");
            }

            return (name[..separator], name[(separator + 1)..].ToUpperInvariant());
        }
    }
}
