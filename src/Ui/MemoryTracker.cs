/*
 * Builds a text report from static allocation and deletion counts and a static list of allocation
 * records; the private constructor leaves the static members as the way to use the class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace App.Ui
{
    internal sealed class MemoryTracker
    {
        private static List<AllocationRecord> records;

        private static uint allocCount;

        private static uint deleteCount;

        private MemoryTracker()
        {
        }

        public static string Report(bool includeDeleted)
        {
            string report;
            AllocationRecord record;
            // A null list fails the assertion, but the method still continues.
            Trace.Assert(records != null, "cMemTracker is not initialized.");
            report = "";
            report = report + string.Format("Alloc Count: {0}", new object[] { MemoryTracker.allocCount }) + Environment.NewLine;
            report = report + string.Format("Delete Count: {0}", new object[] { MemoryTracker.deleteCount }) + Environment.NewLine;
            report = report + Environment.NewLine;
            // A null or empty list replaces the whole report, counts included, with the single
            // message.
            if (records != null && records.Count != 0)
            {
                List<AllocationRecord>.Enumerator enumerator = MemoryTracker.records.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        record = enumerator.Current;
                        // A deleted record left out by includeDeleted gives null, which adds only
                        // a blank line.
                        report += record.DescribeDetailed(includeDeleted) + Environment.NewLine;
                    }
                    while (enumerator.MoveNext());
                }
            }
            else
            {
                report = "No alloc found.";
            }
            return report;
        }
    }
}
