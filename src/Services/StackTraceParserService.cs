/*
 * Parses a stack trace line by line, trying each line as a Java frame and then as a .NET frame;
 * frames with a framework prefix are dropped and the rest form the call path. The first non-frame
 * line, taken as the exception message, and the kept frame lines make a shorter trace, and the
 * first kept frame is the origin.
 */
using System.Text.RegularExpressions;
using AIAgentServer.Models.ExceptionAnalyzerDTO;

namespace AIAgentServer.Services
{
    /// <summary>
    /// Reads .NET and Java stack traces and keeps the application's own frames.
    /// </summary>
    public class StackTraceParserService
    {
        // at Namespace.Class.Method(args) in /path/File.cs:line 42
        private static readonly Regex DotNetFrame = new(@"^\s*at\s+(?<name>[^\s(]+)\((?<args>[^)]*)\)(?:\s+in\s+(?<file>.+):line\s+(?<line>\d+))?\s*$");
        // at com.example.Class.method(File.java:42)
        private static readonly Regex JavaFrame = new(@"^\s*at\s+(?<name>[\w$.<>]+)\((?<file>[^():]*)(?::(?<line>\d+))?\)\s*$");

        /// <summary>
        /// Compared ordinally against the full class name, so an app namespace starting with one of
        /// these is dropped too.
        /// </summary>
        private static readonly string[] FrameworkPrefixes =
        {
            "System.", "Microsoft.", "Newtonsoft.", "MySql.", "Dapper.", "java.", "javax.", "jakarta.", "sun.", "jdk.",
            "com.sun.", "org.springframework.", "org.apache.", "org.hibernate.", "kotlin."
        };

        public StackTraceInfo ParseStackTrace(string stackTrace)
        {
            var info = new StackTraceInfo();
            // Removing carriage returns makes CRLF traces split like LF ones.
            var lines = stackTrace.Replace("\r", "").Split('\n');
            var kept = new List<string>();

            foreach (var line in lines)
            {
                var frame = ParseFrame(line);
                if (frame == null)
                {
                    // The exception line is the first line that is not a frame.
                    if (kept.Count == 0 && !string.IsNullOrWhiteSpace(line)) kept.Add(line.Trim());
                    // Other non-frame lines, such as stack trace separators or a Java Caused by
                    // line, are dropped once anything is kept.
                    continue;
                }

                if (FrameworkPrefixes.Any(p => frame.ClassName.StartsWith(p, StringComparison.Ordinal))) continue;

                info.KeyCallPath.Add(frame);
                kept.Add(line.TrimEnd());
            }

            // Null when no application frame was found.
            info.ExceptionOrigin = info.KeyCallPath.FirstOrDefault();
            info.OptimizedTrace = string.Join("\n", kept);
            return info;
        }

        private static StackFrame? ParseFrame(string line)
        {
            // Java goes first because a Java frame like a.B.c(B.java:42) also matches the .NET
            // pattern; the file check sends C# frames like A.B.C(String s) on to the .NET pattern.
            var java = JavaFrame.Match(line);
            var file = java.Groups["file"].Value;
            if (java.Success && (file.EndsWith(".java") || file is "Native Method" or "Unknown Source"))
            {
                var (className, methodName) = Split(java.Groups["name"].Value);
                var package = className.Contains('.') ? className[..className.LastIndexOf('.')] : "";
                return new StackFrame
                {
                    ClassName = className,
                    MethodName = methodName,
                    // The source path follows the package, as Java lays out its sources.
                    FilePath = file.EndsWith(".java") ? (package.Length > 0 ? package.Replace('.', '/') + "/" : "") + file : null,
                    LineNumber = int.TryParse(java.Groups["line"].Value, out var javaLine) ? javaLine : 0,
                    Language = "java"
                };
            }

            var dotNet = DotNetFrame.Match(line);
            if (dotNet.Success)
            {
                var (className, methodName) = Split(dotNet.Groups["name"].Value);
                return new StackFrame
                {
                    ClassName = className,
                    MethodName = methodName,
                    FilePath = dotNet.Groups["file"].Success ? dotNet.Groups["file"].Value : null,
                    LineNumber = int.TryParse(dotNet.Groups["line"].Value, out var dotNetLine) ? dotNetLine : 0,
                    Language = "csharp"
                };
            }

            return null;
        }

        private static (string className, string methodName) Split(string fullName)
        {
            // Splits at the last dot: Ns.Class.<Run>d__5.MoveNext gives Ns.Class.<Run>d__5 and
            // MoveNext; a name with no dot has an empty class.
            var dot = fullName.LastIndexOf('.');
            return dot < 0 ? (string.Empty, fullName) : (fullName[..dot], fullName[(dot + 1)..]);
        }
    }
}
