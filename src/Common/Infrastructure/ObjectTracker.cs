namespace Keysight.XFramework.Common.Infrastructure
{
    /// <summary>
    /// Reports tracked objects. TrackedObject registers nothing, so there is nothing to list.
    /// </summary>
    public static class ObjectTracker
    {
        public static void GenerateReport(DiagnosticReport report)
        {
            report.AddLine("No objects are tracked.");
        }
    }
}
