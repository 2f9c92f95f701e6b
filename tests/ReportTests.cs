/*
 * Checks DiagnosticReport's text layout and its built-in sections, FailureReport's exception
 * listing and saving, and the files written by FailureReport.LogWarning and ImmediateLogger. The
 * file tests put a new Guid in each message so they can find their own entry among whatever
 * earlier runs left in the same files.
 */
using System;
using System.IO;
using System.Linq;
using Keysight.XFramework.Common;
using Keysight.XFramework.Common.Infrastructure;
using Xunit;

namespace Keysight.XFramework.Tests
{
    public class ReportTests
    {
        private static readonly string NL = Environment.NewLine;

        [Fact]
        public void SectionsAndIndents()
        {
            var report = new DiagnosticReport();
            // A section is a blank line, a dashed rule, the title between "---" markers, and
            // another blank line.
            report.AddSection("Title");
            using (report.Indent())
                report.AddLine("a", 1, null);
            report.AddLine("b");
            // A type and an object are expected to print as String[Object].
            report.Add(typeof(string), new object());
            Assert.Equal(NL + "---------------------------------" + NL + "--- Title ---" + NL + NL + "  a1(null)" + NL + "b" + NL + "String[Object]", report.ToString());
            Assert.Equal(0, report.IndentLevel);
        }

        [Fact]
        public void LinesAreIndentedOnceWhicheverCallBeginsThem()
        {
            var report = new DiagnosticReport();
            using (report.Indent())
                report.Add("a").AddLine().Add("x=").AddLine("1").AddLine("y");
            Assert.Equal("  a" + NL + "  x=1" + NL + "  y" + NL, report.ToString());
        }

        [Fact]
        public void EachAddMethodWritesItsSection()
        {
            // Recorded before the report is built, so the Instrumentation section has an entry to
            // show.
            Instrumentation.Increment("Reports", "Made");
            var report = new DiagnosticReport();
            report.AddTimeAndVersion();
            report.AddInstrumentation();
            report.AddObjectTracker();
            report.AddMemoryUsage();
            report.AddSystemInformation();
            var text = report.ToString();

            // Time and version come first, with ReportTime in round-trip "O" format after an
            // 18-character label.
            Assert.StartsWith("Generated:        " + report.ReportTime.ToString("O"), text);
            Assert.Contains("Assembly Version: ", text);
            Assert.Contains("--- Instrumentation ---", text);
            Assert.Contains("Made".PadRight(45) + " = 1", text);
            // Writing the instrumentation section must leave Instrumentation enabled.
            Assert.True(Instrumentation.Enabled);
            Assert.Contains("--- ObjectTracker ---" + NL + NL + "  No objects are tracked.", text);
            Assert.Contains("--- Memory ---", text);
            Assert.Contains("  Working set:", text);
            Assert.Contains("  Gen 0 collections:", text);
            // The system section ends the report and here holds only its header.
            Assert.EndsWith("--- System Information ---" + NL + NL, text);
        }

        [Fact]
        public void FailureReportListsInnerExceptionsAndSaves()
        {
            var report = new FailureReport();
            report.AddException(new InvalidOperationException("outer", new ArgumentException("inner")));
            var text = report.ToString();
            Assert.Contains("  Message: outer", text);
            Assert.Contains("  Message: inner", text);

            // The saved file name begins with the given prefix and an underscore, and the file
            // holds exactly the report text.
            report.Save("ReportTests");
            Assert.StartsWith("ReportTests_", Path.GetFileName(report.FileName));
            Assert.Equal(text, File.ReadAllText(report.FileName));
        }

        [Fact]
        public void LogWarningWritesWarningLog()
        {
            var marker = Guid.NewGuid().ToString();
            FailureReport.LogWarning(new Exception(marker));

            // A spare FailureReport supplies the folder that reports are written to.
            var folder = Path.GetDirectoryName(new FailureReport().GenerateUniqueFilenameAndEnsureDirectory("x"));
            // Exactly one warning log in the folder may hold this run's Guid marker.
            var logs = Directory.GetFiles(folder, "Warning_Log_*.log").Where(f => File.ReadAllText(f).Contains("Message: " + marker));
            Assert.Single(logs);
        }

        [Fact]
        public void ImmediateLoggerAppendsToItsTraceFile()
        {
            var marker = Guid.NewGuid().ToString();
            // A null format argument is expected to print as "(null)".
            ImmediateLogger.Trace("first {0} {1}", marker, null);
            ImmediateLogger.TraceMemory(marker);

            var text = File.ReadAllText(ImmediateLogger.FileName);
            Assert.Contains("--- Trace ---", text);
            Assert.Contains(": first " + marker + " (null)" + NL, text);
            Assert.Contains(": Memory report: " + marker + NL, text);
            // The memory lines must follow this run's marker, so the search starts from the
            // marker.
            Assert.Contains("Managed heap:", text.Substring(text.IndexOf("Memory report: " + marker)));
        }
    }
}
