/*
 * Builds per-project metric summaries from a folder of CSV files. Each file name yields a project
 * and metric name, and MetricSummarizer summarizes the file under that project.
 */
using static AIAgentServer.Helpers.Util;
using AIAgentServer.Models.MetricTrendDTO;

namespace AIAgentServer.Helpers.MetricTrend
{
    public class SummaryJsonBuilder
    {
        private readonly MetricSummarizer _summarizer;

        public SummaryJsonBuilder(MetricSummarizer summarizer)
        {
            _summarizer = summarizer;
        }

        /// <summary>
        /// 扫描指定目录下所有 CSV 指标文件，按项目分组返回摘要。
        /// </summary>
        public List<ProjectMetricSummary> BuildProjectSummaries(string rootFolder)
        {
            var projects = new Dictionary<string, ProjectMetricSummary>(StringComparer.OrdinalIgnoreCase);

            // Only the top folder is searched, not its subfolders.
            var csvFiles = Directory.GetFiles(rootFolder, "*.csv");
            foreach (var filePath in csvFiles)
            {
                var (projectName, metricName) = MetricFileNameParser.Parse(filePath);

                if (!projects.TryGetValue(projectName, out var proj))
                {
                    proj = new ProjectMetricSummary { ProjectName = projectName };
                    projects[projectName] = proj;
                }

                var result = _summarizer.SummarizeCsvForAnalysis(filePath);

                // A later file that maps to the same project and metric, in any letter case,
                // replaces the earlier summary.
                proj.Metrics[metricName] = result; //SummaryResult
            }

            // Projects are returned in dictionary enumeration order, which is not guaranteed to
            // match file order.
            return projects.Values.ToList();
        }
    }
}
