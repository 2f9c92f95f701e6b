/*
 * Builds indented text reports for diagnostics and writes them to uniquely named files under the
 * common application data folder. DiagnosticReport accumulates text in a StringBuilder and adds
 * sections for version, instrumentation, object tracking, memory and system information. Indent()
 * returns a disposable that undoes the indent. FailureReport adds exception chains and saving, and
 * its static helpers discard their own errors. ImmediateLogger appends timestamped lines to one
 * shared trace file, which it creates lazily as a saved FailureReport unless RemoteInitialize
 * supplied a name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Keysight.XFramework.Common;
using Keysight.XFramework.Common.Transactions;
using Keysight.XFramework.Model;
using System.Security.Principal;
using System.Diagnostics.Tracing;
using System.Linq;

namespace Keysight.XFramework.Common.Infrastructure
{    
    /// <summary>
    /// Provides a way to easily generate a report with sections, indents and other information that is useful for diagnostic reports such as failure logs
    /// </summary>
    public class DiagnosticReport
    {
        /// <summary>
        /// Number of spaces written at the start of each new line; raised by 2 per Indent() and
        /// lowered by 2, never below 0, when the returned object is disposed.
        /// </summary>
        public int IndentLevel { get; private set; }
        /// <summary>
        /// Set once in the constructor and used both in the report header and in every file name
        /// this report generates, so all files from one report share a timestamp.
        /// </summary>
        public DateTime ReportTime { get; private set; }

        /// <summary>
        /// True at the start of the report and right after a line break, so the next Add() writes
        /// the indent first.
        /// </summary>
        private bool lineStart = true;
        private StringBuilder m_report = new StringBuilder();

        public DiagnosticReport()
        {           
            SeenObjects = new HashSet<object>();
            ReportTime = DateTime.Now;
        }

        /// <summary>
        /// Use with using: at level 0, using (Indent()) AddLine("a") writes "  a" and the level
        /// returns to 0 afterwards; nested calls give 4, 6 and so on.
        /// </summary>
        public IDisposable Indent()
        {
            IndentLevel += 2;
            return new Indenter(this);
        }

        class Indenter : IDisposable
        {
            private DiagnosticReport m_owner;

            public Indenter(DiagnosticReport owner)
            {
                m_owner = owner;
            }

            public void Dispose()
            {
                m_owner.Undent();
            }
        }
        
        /// <summary>
        /// Writes the indent only at line start, so several Add calls on one line share one indent;
        /// items are converted by the static ToString(object) and joined with no separator. Returns
        /// this for chaining.
        /// </summary>
        public DiagnosticReport Add(params object[] items)
        {
            if (lineStart)
            {
                m_report.Append(' ', IndentLevel);
                lineStart = false;
            }

            // For example, Add("x=", null, typeof(int)) appends "x=(null)Int32".
            m_report.Append(string.Join("", items.Select(o => ToString(o)).ToArray()));

            return this;
        }

        /// <summary>
        /// Ends the current line; with nothing written since the last break this produces a blank
        /// line.
        /// </summary>
        public DiagnosticReport AddLine()
        {
            m_report.AppendLine();
            lineStart = true;
            return this;
        }

        public DiagnosticReport AddLine(params object[] items)
        {
            // Indents only when Add() has not already started this line.
            return Add(items).AddLine();
        }

        /// <summary>
        /// Writes four lines: ReportTime in round-trip "O" format, the entry assembly's version,
        /// and its file version and configuration attributes, each lookup given an attribute
        /// holding an empty string as its default.
        /// </summary>
        public void AddTimeAndVersion()
        {
            var assembly = Assembly.GetEntryAssembly();
            AddLine("Generated:        " + ReportTime.ToString("O"));
            AddLine("Assembly Version: ", assembly.GetName().Version);
            AddLine("File Version:     ", assembly.GetAttributeOrDefault<AssemblyFileVersionAttribute>(new AssemblyFileVersionAttribute("")).Version);
            AddLine("Configuration:    ", assembly.GetAttributeOrDefault<AssemblyConfigurationAttribute>(new AssemblyConfigurationAttribute("")).Configuration);
        }

        public void AddInstrumentation()
        {
            // Instrumentation is switched off while its report is generated and restored to its
            // previous state in finally, even if generation throws.
            var wasEnabled = Instrumentation.Enabled;
            Instrumentation.Enabled = false;
            try
            {
                AddSection("Instrumentation");
                using (Indent())
                    Instrumentation.GenerateReport(this);
            }
            finally
            {
                Instrumentation.Enabled = wasEnabled;
            }
        }

        public void AddObjectTracker()
        {
            AddSection("ObjectTracker");
            using (Indent())
                ObjectTracker.GenerateReport(this);
        }

        public void AddMemoryUsage()
        {
            // Forces a collection and waits for pending finalizers before the memory figures are
            // taken.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            AddSection("Memory");
            using (Indent())
                MemoryUsage.GenerateFormattedMemoryReport(s => AddLine(s));
        }

        /// <summary>
        /// Formats one item: null gives "(null)", a Type gives its short name, and an object whose
        /// ToString() equals its full type name gives "[Name]", e.g. new object() gives "[Object]".
        /// </summary>
        public static string ToString(object items)
        {
            if (items == null)
                return "(null)";

            if (items is Type)
                return ((Type)items).Name;

            var s = items.ToString();
            if (s == items.GetType().ToString())
                return "[" + items.GetType().Name + "]";

            return s;
        }

        /// <summary>
        /// The first AddLine() ends any partly written line, or adds a blank line at line start;
        /// then a dash rule, "--- title ---" and a blank line follow, all at the current indent.
        /// </summary>
        public DiagnosticReport AddSection(string title)
        {
            AddLine();
            AddLine("---------------------------------");
            AddLine("--- ", title, " ---");
            AddLine();
            return this;
        }

        /// <summary>
        /// Keeps IndentLevel non-negative even if more indents are disposed than were opened.
        /// </summary>
        private void Undent()
        {
            IndentLevel -= 2;
            if (IndentLevel < 0) IndentLevel = 0;
        }

        public HashSet<object> SeenObjects { get; private set; }

        public override string ToString()
        {
            return m_report.ToString();
        }

        // do no allow exceptions to leak out - return empty string
        public static string GetSimpleMemoryReport()
        {
            try
            {
                // A FailureReport built only to hold the memory section with its header; it is
                // never saved.
                var report = new FailureReport();
                report.AddMemoryUsage();
                return report.ToString();
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Adds information about the system being used
        /// </summary>
        public void AddSystemInformation()
        {
            // The section header is always written; the rest runs only when an existing MSInfo32
            // executable is found.
            AddSection("System Information");
            string msinfo32Path = string.Empty;

            // Generate the filename where we should dump our information
            if (GetMsinfo32Path(ref msinfo32Path))
            {
                try
                {
                    // Reuses the unique log name with the extension changed to .nfo; the path goes
                    // into the report before the tool runs.
                    string filename = GenerateUniqueFilenameAndEnsureDirectory("SystemInformation");
                    filename = Path.ChangeExtension(filename, "nfo");

                    AddLine(string.Format("System Information was logged in file {0}", filename));
                    
                    // Build the command line
                    string args = "/nfo \"" + filename + "\"";
                    string processToStart = "\"" + msinfo32Path + "\"";
                    using Process process = Process.Start(processToStart, args);
                    // Blocks until the tool exits; any failure to start or wait is written into
                    // the report as its message instead of propagating.
                    process.WaitForExit();
                }
                catch (Exception ex)
                {
                    AddLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Tries the Path value of the MSInfo key first, then the MSInfo folder value under Shared
        /// Tools Location with MSInfo32.exe appended; returns true only when that file exists,
        /// leaving the path in strPath.
        /// </summary>
        private bool GetMsinfo32Path(ref string strPath)
        {
            strPath = string.Empty;
            object msinfoExeObject = null;

            Microsoft.Win32.RegistryKey mSInfoKey = Microsoft.Win32.Registry.LocalMachine;
            if (mSInfoKey != null)
            {
                mSInfoKey = mSInfoKey.OpenSubKey(@"Software\Microsoft\Shared Tools\MSInfo");
                if (mSInfoKey != null)
                {
                    msinfoExeObject = mSInfoKey.GetValue("Path");
                    mSInfoKey.Dispose();
                }
                if (msinfoExeObject == null)
                {
                    mSInfoKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Shared Tools Location");
                    if (mSInfoKey != null)
                    {
                        msinfoExeObject = mSInfoKey.GetValue("MSInfo");
                        mSInfoKey.Dispose();
                        if (msinfoExeObject != null)
                            strPath = Path.Combine(msinfoExeObject.ToString(), "MSInfo32.exe");
                    }
                }
                else
                    strPath = msinfoExeObject.ToString();
                // When neither lookup produced a path, strPath is empty, FileInfo throws
                // ArgumentException, and the method returns false with strPath still empty.
                try
                {
                    FileInfo fileInfo = new FileInfo(strPath);
                    return fileInfo.Exists;
                }
                catch (ArgumentException)
                {
                    strPath = string.Empty;
                }
            }
            return false;
        }

        /// <summary>
        /// Generates a unique log filename on shared data path
        /// </summary>
        /// <param name="baseName"></param>
        /// <returns></returns>
        public string GenerateUniqueFilenameAndEnsureDirectory(string baseName)
        {
            // order matters here, these do not generate a multi-level directory, but one level at a time
            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Agilent Technologies");
            directory = Path.Combine(directory, "Test Management Environment");
            directory = Path.Combine(directory, "Output");

            // we just need to create it and if it does not it will not throw an exception
            Directory.CreateDirectory(directory);

            // Appends the base name and ReportTime in invariant culture as baseName_yyMMdd_HHmmss,
            // with no extension yet.
            directory = Path.Combine(
                directory,
                string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "{2}_{0:yyMMdd}_{1:HHmmss}", ReportTime, ReportTime, baseName)
            );


            string result = string.Empty;
            // Tries the plain name first, then suffixes _1, _2 and so on, stopping at the first
            // .log path that does not exist, e.g. Trace_yyMMdd_HHmmss.log then
            // Trace_yyMMdd_HHmmss_1.log; the file itself is not created here.
            for (int i = 0; i < 1000; i++)
            {
                result = string.Format("{0}{1}.log",
                    directory, (i == 0 ? "" : string.Format("_{0}", i)));

                if (!File.Exists(result))
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// Report that records exception chains and can be saved to a file.
    /// </summary>
    public class FailureReport : DiagnosticReport
    {
        public string FileName { get; private set; }
        private const bool EnableDumpOnFailure = false;

        /// <summary>
        /// Appends the whole report text to a freshly chosen unique file and records that path in
        /// FileName; a second Save picks a new name because the first file now exists.
        /// </summary>
        public void Save(string baseName)
        {
            var fileName = GenerateUniqueFilenameAndEnsureDirectory(baseName);
            File.AppendAllText(fileName, this.ToString());
            FileName = fileName;
        }

        public void AddException(Exception ex)
        {
            AddSection("Exception Information:");
            using (Indent())
            {
                Exception exception = ex;
                // Walks the InnerException chain outermost first, writing message and stack for
                // each followed by a blank line.
                while (exception != null)
                {
                    AddLine("Message: ", exception.Message);
                    AddLine("Stack: ", exception.StackTrace);
                    exception = exception.InnerException;
                    AddLine();
                }
            }
        }
       
        /// <summary>
        /// Builds and saves a report with base name Warning_Log holding header, version and
        /// exception; any error while doing so is discarded.
        /// </summary>
        public static void LogWarning(Exception ex)
        {
            var report = new FailureReport();
            try
            {
                report.AddSection("Non-Fatal Failure report");
                report.AddTimeAndVersion();
                report.AddLine();
                report.AddException(ex);
                report.Save("Warning_Log");
            }
            catch { } // Do not want to crash the system when exception occures. just ignore
        }

        /// <summary>
        /// Writes only a trace line through ImmediateLogger; no dump or failure report is produced,
        /// and trace errors are discarded.
        /// </summary>
        public static void LogFailureAndDump(Exception ex)
        {   
            try
            {
                ImmediateLogger.Trace("Dump requested but disabled");
            }
            catch { } // See above
        }       
    }

    /// <summary>
    /// Adds nothing to DiagnosticReport.
    /// </summary>
    public class PerformanceReport: DiagnosticReport
    {       
    }

    /// <summary>
    /// FileName is static and shared by all callers, so once set every trace appends to the same
    /// file.
    /// </summary>
    public static class ImmediateLogger
    {
        /// <summary>
        /// Sets the target file directly, so EnsurePath creates no trace file while the name is
        /// non-empty.
        /// </summary>
        public static void RemoteInitialize(string fileName)
        {
            FileName = fileName;
        }

        public static void Trace(string message, params object[] args)
        {
            var text = FormatMesage(message, args);
            WriteMessage(text);
        }

        /// <summary>
        /// Writes a timestamped header line, then the memory report lines as one block without
        /// timestamps.
        /// </summary>
        public static void TraceMemory(string context)
        {
            Trace("Memory report: " + context);
            var sb = new StringBuilder();
            MemoryUsage.GenerateFormattedMemoryReport(s => sb.AppendLine(s));
            WriteMessage(sb.ToString());
        }

        public static string FileName { get; private set; }

        /// <summary>
        /// Write failures, including failure to create the trace file, are ignored; if creation
        /// failed FileName stays unset, so the next write tries again.
        /// </summary>
        static void WriteMessage(string text)
        {            
            try
            {             
                EnsurePath();                
                File.AppendAllText(FileName, text);
            }
            catch
            {
                // ignore file writes errors
            }
        }

        /// <summary>
        /// Null arguments print as "(null)", giving "&lt;round-trip timestamp&gt;: text" plus a
        /// newline, e.g. Trace("n={0}", null) ends in ": n=(null)"; any formatting exception, such
        /// as a missing argument, yields the fixed error text instead.
        /// </summary>
        static string FormatMesage(string message, object[] args)
        {
            try
            {
                var arguments = args.Select(arg => arg ?? "(null)").ToArray();
                var text = string.Format(message, arguments);
                var time = DateTime.Now.ToString("O");
                return string.Format("{0}: {1}{2}", time, text, Environment.NewLine);
            }
            catch
            {
                return "Error generating message";
            }
        }

        /// <summary>
        /// Creates the trace file on first write: a saved FailureReport with a Trace section and
        /// version header, using the base name "Trace".
        /// </summary>
        static void EnsurePath()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                var report = new FailureReport();
                report.AddSection("Trace");
                report.AddTimeAndVersion();
                report.AddLine();
                report.Save("Trace");
                FileName = report.FileName;
            }
        }
    }
    /// <summary>
    /// Helper enum for converting Dbghelp.h enumerations to C# (for MiniDumpWriteDump.)
    /// </summary>
    [Flags]
    public enum MiniDumpType
    {
        /// <summary>
        /// Each member is a single bit, so values combine with |, e.g. WithDataSegs |
        /// WithHandleData is 0x5; Normal is 0 and sets no bits.
        /// </summary>
        Normal = 0x00000000,
        WithDataSegs = 0x00000001,        
        WithFullMemory = 0x00000002,        
        WithHandleData = 0x00000004,        
        FilterMemory = 0x00000008,        
        ScanMemory = 0x00000010,        
        WithUnloadedModules = 0x00000020,        
        WithIndirectlyReferencedMemory = 0x00000040,        
        FilterModulePaths = 0x00000080,   
        WithProcessThreadData = 0x00000100,        
        WithPrivateReadWriteMemory = 0x00000200,
        WithoutOptionalData = 0x00000400,        
        WithFullMemoryInfo = 0x00000800,        
        WithThreadInfo = 0x00001000,        
        WithCodeSegs = 0x00002000,        
        WithoutAuxiliaryState = 0x00004000,        
        WithFullAuxiliaryState = 0x00008000
    }
}
