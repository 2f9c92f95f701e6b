namespace Keysight.XFramework.Common;

using System;
using System.Collections.Generic;
using System.Globalization;
using Keysight.XFramework.Common.Infrastructure;
using System.Linq;
using System.Diagnostics;

/// <summary>
/// Utility class that encapsulates methods to record time based information
/// that can be obtained through Reports
/// </summary>
/// <remarks>
/// Some of the methods defined in this class are tagged with a 
/// ConditionalAttribute("INSTRUMENTATION").  
/// </remarks>
public static class Instrumentation {
    /// <summary>
    /// Increments the specified event.
    /// </summary>
    /// <param name="category">A string representing the category of the event.  Events are grouped in reports by this category.</param>
    /// <param name="name">A string representing the name of the event.  Events are ordered by name in reports.</param>
    [Conditional("INSTRUMENTATION")]
    public static void Increment(string category, string name) {
        if (!Enabled)
        {
            return;
        }

        lock (s_sync)
        {
            // Key compares by value, so a fresh Key for the same category and name finds the
            // existing entry.
            var key = new Key(category, name);
            var val = GetValue(key);
            val.Increment();
            // Writing back is needed only when GetValue made a new Value; an existing Value is
            // changed in place and already stored.
            SetValue(key, val);
        }
    }

    /// <summary>
    /// Increments the given event by the specified value.
    /// </summary>
    /// <param name="category">A string representing the category of the event.  Events are grouped in reports by this category.</param>
    /// <param name="name">A string representing the name of the event.  Events are ordered by name in reports.</param>
    /// <param name="value">The value by which to increment.</param>
    /// <remarks>
    /// The value specified is added to the existing value of the event.
    /// </remarks>
    [Conditional("INSTRUMENTATION")]
    public static void IncrementBy(string category, string name, long value) {
        if (!Enabled)
        {
            return;
        }

        lock (s_sync)
        {
            var key = new Key(category, name);
            var val = GetValue(key);
            val.IncrementBy(value);
            SetValue(key, val);
        }
    }


    /// <summary>
    /// Sets the given event to the specified value.
    /// </summary>
    /// <param name="category">A string representing the category of the event.  Events are grouped in reports by this category.</param>
    /// <param name="name">A string representing the name of the event.  Events are ordered by name in reports.</param>
    /// <param name="value">The new value of the event.</param>
    /// <remarks>
    /// Unlike the other methods in this class, this method overwrites the existing value
    /// of the event instead of accumulating it.
    /// </remarks>
    [Conditional("INSTRUMENTATION")]
    public static void Set(string category, string name, int value) {
        if (!Enabled)
        {
            return;
        }

        lock (s_sync)
        {
            var key = new Key(category, name);
            var val = GetValue(key);
            val.Set(value);
            SetValue(key, val);
        }
    }

    /// <summary>
    /// Folds a whole Value into the stored one, keeping min, max and count across both.
    /// </summary>
    private static void Increment(Key key, Value value) {
        if (!Enabled)
        {
            return;
        }

        lock (s_sync)
        {
            var val = GetValue(key);
            val.Accumulate(value);
            SetValue(key, val);
        }
    }

    private static Value GetValue(Key key) {
        if (!Counters.Items.TryGetValue(key, out var val))
        {
            val = new Value();
        }

        return val;
    }

    /// <summary>
    /// New timing entries divide by ticks per millisecond, so the report prints milliseconds.
    /// Example: with a Stopwatch.Frequency of 10,000,000 the divisor is 10,000, and 25,000 ticks
    /// print as 2. An entry first made by Increment keeps divisor 1 and prints raw ticks.
    /// </summary>
    private static Value GetTimeValue(Key key) {
        if (!Counters.Items.TryGetValue(key, out var val))
        {
            val = new Value(Stopwatch.Frequency / 1000);
        }

        return val;
    }

    private static void SetValue(Key key, Value val) {
        Counters.Items[key] = val;
    }

    //Singleton Set:
    private static CounterSet s_counters = new();
    private static object s_sync = new object();
    /// <summary>
    /// The CounterSet for the current instance.
    /// </summary>
    private static CounterSet Counters => s_counters;

    /// <summary>
    /// Clears the counters currently associated with the current instance.
    /// </summary>
    public static void Reset() {
        lock (s_sync)
        {
            Counters.Items.Clear();
        }
    }

    //Report Generation:

    /// <summary>
    /// Generates a report on the current set of counters.
    /// </summary>
    /// <param name="report">The report to which to write the information.</param>
    public static void GenerateReport(DiagnosticReport report) {
        lock (s_sync)
        {
            ReportCounterSet(report, s_counters);
        }
    }

    private static void ReportCounterSet(DiagnosticReport report, CounterSet counterSet) {
        report.AddLine("Instrumentation");
        using (report.Indent())
        {
            // Categories come out in the dictionary's enumeration order, not sorted; only names
            // within a category are ordered.
            foreach (var bycat in counterSet.Items.GroupBy(i => i.Key.Category))
            {
                report.AddLine(bycat.Key);
                using (report.Indent())
                {
                    foreach (var kvp in bycat.OrderBy(i => i.Key.Name))
                    {
                        // Names longer than 45 characters are not cut, so they push the " = "
                        // column to the right.
                        report.AddLine(kvp.Key.Name.PadRight(45), " = ", kvp.Value.ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// This methods helps measure timings between interval.
    /// </summary>
    public static void ReportSplitTime(String label, Stopwatch startTime) {
        //Not Implemented
    }

    /// <summary>
    /// Records the start time.
    /// </summary>
    public static Stopwatch GetTime() {
        return Stopwatch.StartNew();
    }

    /// <summary>
    ///  Gets the time elapsed after start.
    /// </summary>
    public static long GetSplitTime(Stopwatch startTime) {
        return startTime.ElapsedMilliseconds;
    }

    /// <summary>
    /// This method has no Conditional attribute, so calls to it and to Time stay in builds without
    /// INSTRUMENTATION; Enabled is the only switch.
    /// </summary>
    public static void AccumulateTime(string category, string name, Stopwatch time) {
        if (!Enabled)
        {
            return;
        }

        lock (s_sync)
        {
            // The elapsed ticks are read inside the lock, so a stopwatch that is still running
            // also counts the time spent waiting for the lock.
            var ticksElapsed = time.ElapsedTicks;
            var key = new Key(category, name);
            var val = GetTimeValue(key);
            val.Accumulate(ticksElapsed);
            SetValue(key, val);
        }
    }

    /// <summary>
    /// Measures the time from construction to Dispose and adds it as one sample under its category
    /// and name.
    /// </summary>
    private class TimeTracker : IDisposable {

        public TimeTracker(string category, string name) {
            _category = category;
            _name = name;
            _timer = Stopwatch.StartNew();
        }

        public void Dispose() {
            // Stopping first keeps the lock wait inside AccumulateTime out of the measured time.
            _timer.Stop();
            AccumulateTime(_category, _name, _timer);
        }

        private Stopwatch _timer;
        private string _category;
        private string _name;
        public static TimeTracker Empty => _empty;
        private static TimeTracker _empty;

        static TimeTracker() {
            _empty = new TimeTracker(string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Increment and accumulate the time passed from when this is called to when its disposed.
    /// </summary>
    public static IDisposable Time(string category, string name) {
        return new TimeTracker(category, name);
    }

    /// <summary>
    /// Determines if instrumentation is enabled.
    /// </summary>
    public static bool Enabled = true;

    /// <summary>
    /// A collection of <see cref="Value"/> indexed by <see cref="Key"/>.
    /// </summary>
    [Serializable]
    public class CounterSet {

        /// <summary>
        /// Initializes a new instance of the <see cref="CounterSet"/> class.
        /// </summary>
        public CounterSet() {

        }

        /// <summary>
        /// Gets or sets the name of the <see cref="CounterSet"/>.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the items.
        /// </summary>
        public IDictionary<Key, Value> Items => m_items;

        /// <summary>
        /// Merges the specified set with the current instance.
        /// </summary>
        /// <param name="set">The set to merge in.</param>
        public void Merge(CounterSet set) {
            // Values from the set are added by reference, so a later Accumulate on this set also
            // changes the Value held by the merged set.
            foreach (var kvp in set.Items)
            {
                if (m_items.TryGetValue(kvp.Key, out var val))
                {
                    val.Accumulate(kvp.Value);
                }
                else
                {
                    m_items.Add(kvp.Key, kvp.Value);
                }
            }
        }

        private Dictionary<Key, Value> m_items = new();

    }

    /// <summary>
    /// A key for a name/value pair in a collection.
    /// </summary>
    [Serializable]
    public class Key {

        /// <summary>
        /// Initializes an instance of the <see cref="Key"/> class.
        /// </summary>
        /// <param name="category">The category of the pair.</param>
        /// <param name="name">The name in the pair.</param>
        public Key(String category, String name) {
            Category = category;
            Name = name;
        }

        /// <summary>
        /// The category of the pair.
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// The name in the pair.
        /// </summary>
        public string Name { get; private set; }

        /// <inheritdoc/>
        public override int GetHashCode() {
            // A null category or name throws here when the key is hashed.
            return Category.GetHashCode() ^ Name.GetHashCode();
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) {
            // The cast throws when obj is not a Key; null gives a NullReferenceException.
            return ((Key)obj).Category == Category && ((Key)obj).Name == Name;
        }
    }

    /// <summary>
    /// Represents a series of values that can be seen as one or more samples.  For example, it can represent the sum of 3 
    /// samples of a record, it can also represent the sum of those 3 
    /// samples plus 4 additional samples taken together with the 3 initial ones.   
    /// 
    /// This value has the knowledge required to compute the average of its contained samples, the 
    /// minimum and the maximum.
    /// </summary>
    [Serializable]
    public class Value {
        /// <summary>
        /// Initializes a new instance of the <see cref="Value" /> class.
        /// </summary>
        public Value()
            : this(1) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Value" /> class.
        /// </summary>
        /// <param name="divisor">The divisor.</param>
        public Value(long divisor) {
            m_divisor = divisor;
        }

        public void Increment() {
            m_value++;
        }

        public void IncrementBy(long value) {
            m_value += value;
        }

        public void Set(long value) {
            m_value = value;
        }

        public void Accumulate(long value) {
            m_value += value;
            // The first sample sets both min and max, because both start as null.
            m_min = Math.Min(m_min ?? value, value);
            m_max = Math.Max(m_max ?? value, value);
            m_count++;
        }

        public void Accumulate(Value value) {
            m_value += value.m_value;
            // Missing min or max values are replaced by the extreme longs so they never win; a
            // result still equal to that extreme is turned back to null below.
            m_min = Math.Min(m_min ?? long.MaxValue, value.m_min ?? long.MaxValue);
            m_max = Math.Max(m_max ?? long.MinValue, value.m_max ?? long.MinValue);

            m_min = m_min == long.MaxValue ? null : m_min;
            m_max = m_max == long.MinValue ? null : m_max;

            m_count += value.m_count;
        }

        /// <summary>
        /// Ignores the divisor: it gives the raw mean, or the raw total when there are no samples.
        /// </summary>
        public double GetValue() {
            if (m_count != 0)
            {
                return (double)m_value / m_count;
            }

            return m_value;
        }

        public override string ToString() {

            // Integer division at each step, so the average is truncated. Example: total 25,000
            // over 3 samples with divisor 10,000 gives 8,333 and then 0.
            Func<long, long, string> format = (n, d) => (n / d / m_divisor).ToString(CultureInfo.InvariantCulture).PadLeft(4);
            // Needs a non-null min and max whenever the count is non-zero.
            Func<long?, string> formatL = (n) => (n.Value / m_divisor).ToString(CultureInfo.InvariantCulture).PadLeft(4);
            Func<long?, string> formatN = (n) => (n.Value).ToString(CultureInfo.InvariantCulture).PadLeft(4);
            if (m_count == 0)
            {
                return m_value.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                return String.Format(CultureInfo.InvariantCulture, "avg: {0}, min: {1}, max: {2}, num: {3}, total: {4}", format(m_value, m_count), formatL(m_min), formatL(m_max), formatN(m_count), formatL(m_value));
            }


        }

        private long m_value;
        private long? m_min;
        private long? m_max;
        private long m_count;
        private long m_divisor;
    }


}
