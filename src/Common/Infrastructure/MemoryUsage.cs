/*
 * Writes a memory snapshot of the running process through a caller-supplied callback, one line at
 * a time. It first gives four byte figures from the process and the GC, shown in kilobytes, and
 * then one collection count for each GC generation. Each line is a 20-character left-aligned label
 * followed by a 12-wide right-aligned number with invariant group separators.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Keysight.XFramework.Common.Infrastructure
{
    /// <summary>
    /// Formats the current process's memory figures, read at the time of the call.
    /// </summary>
    public static class MemoryUsage
    {
        public static void GenerateFormattedMemoryReport(Action<string> addLine)
        {
            // The Process handle is disposed once the four figures are read.
            using (var process = Process.GetCurrentProcess())
            {
                // Passing false reads the heap size without forcing a collection first.
                addLine(FormatKiloBytes("Managed heap:", GC.GetTotalMemory(false)));
                addLine(FormatKiloBytes("Working set:", process.WorkingSet64));
                addLine(FormatKiloBytes("Private bytes:", process.PrivateMemorySize64));
                addLine(FormatKiloBytes("Peak working set:", process.PeakWorkingSet64));
            }
            for (int generation = 0; generation <= GC.MaxGeneration; generation++)
                addLine(string.Format(CultureInfo.InvariantCulture, "{0,-20}{1,12:N0}", "Gen " + generation + " collections:", GC.CollectionCount(generation)));
        }

        private static string FormatKiloBytes(string label, long bytes)
        {
            // Integer division truncates, so 1,536,000 bytes prints as "1,500 KB".
            return string.Format(CultureInfo.InvariantCulture, "{0,-20}{1,12:N0} KB", label, bytes / 1024);
        }
    }
}
