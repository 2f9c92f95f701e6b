/*
 * Checks the text that Instrumentation writes into a DiagnosticReport: a title line, two-space
 * category headers, and four-space entries padded to 45 characters. Instrumentation keeps static
 * state shared by all tests, so the assembly attribute turns off parallel test runs and the tests
 * call Reset before checking.
 */
using System;
using Keysight.XFramework.Common;
using Keysight.XFramework.Common.Infrastructure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Keysight.XFramework.Tests
{
    public class InstrumentationTests
    {
        private static string[] ReportLines()
        {
            var report = new DiagnosticReport();
            Instrumentation.GenerateReport(report);
            // Splitting on Environment.NewLine gives one item per report line, plus an empty last
            // item when the text ends in a newline.
            return report.ToString().Split(Environment.NewLine);
        }

        [Fact]
        public void ReportsCountersAndTimingsByCategory()
        {
            Instrumentation.Reset();
            Instrumentation.Increment("Counts", "Hits");
            Instrumentation.Increment("Counts", "Hits");
            Instrumentation.IncrementBy("Counts", "Bytes", 40);
            using (Instrumentation.Time("Timings", "Step")) { }

            var lines = ReportLines();
            Assert.Equal("Instrumentation", lines[0]);
            // Entries in a category are expected in name order: Bytes comes before Hits, even
            // though Hits was recorded first.
            var counts = Array.IndexOf(lines, "  Counts");
            Assert.Equal("    " + "Bytes".PadRight(45) + " = 40", lines[counts + 1]);
            Assert.Equal("    " + "Hits".PadRight(45) + " = 2", lines[counts + 2]);
            var timings = Array.IndexOf(lines, "  Timings");
            // A timing entry shows an average and a count ("num:"). The single empty using block
            // counts as one timing.
            Assert.StartsWith("    " + "Step".PadRight(45) + " = avg: ", lines[timings + 1]);
            Assert.Contains("num:    1", lines[timings + 1]);
        }

        [Fact]
        public void SetPrintsItsValue()
        {
            Instrumentation.Reset();
            Instrumentation.Set("Levels", "Level", 7);
            Assert.Contains("    " + "Level".PadRight(45) + " = 7", ReportLines());
        }

        [Fact]
        public void ResetClearsAndDisabledCountsNothing()
        {
            Instrumentation.Increment("Counts", "Hits");
            Instrumentation.Reset();
            // Enabled is static, so it is switched back in finally. Otherwise later tests would
            // record nothing.
            Instrumentation.Enabled = false;
            try
            {
                Instrumentation.Increment("Counts", "Hits");
                Instrumentation.IncrementBy("Counts", "Bytes", 1);
                using (Instrumentation.Time("Timings", "Step")) { }
            }
            finally
            {
                Instrumentation.Enabled = true;
            }
            // With nothing recorded, only the title and the empty item after its trailing newline
            // remain.
            Assert.Equal(new[] { "Instrumentation", "" }, ReportLines());
        }
    }
}
