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

        /// <summary>
        /// Asserts initialization, but still handles a null list by falling through to the empty
        /// case.
        /// </summary>
        public static string Report(bool includeDeleted)
        {
            string empty;
            AllocationRecord record;
            bool flag = records != null;
            Trace.Assert(flag, "cMemTracker is not initialized.");
            empty = "";
            string str = empty;
            object[] objArray = new object[] { MemoryTracker.allocCount };
            empty = str + string.Format("Alloc Count: {0}", objArray) + Environment.NewLine;
            string str1 = empty;
            object[] objArray1 = new object[] { MemoryTracker.deleteCount };
            empty = str1 + string.Format("Delete Count: {0}", objArray1) + Environment.NewLine;
            empty = empty + Environment.NewLine;
            if (records != null && records.Count != 0)
            {
                List<AllocationRecord>.Enumerator enumerator = MemoryTracker.records.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        record = enumerator.Current;
                        empty += record.DescribeDetailed(includeDeleted) + Environment.NewLine;
                    }
                    while (enumerator.MoveNext());
                }
            }
            else
            {
                // With no records the counter lines are replaced, so only this message is
                // returned.
                empty = "No alloc found.";
            }
            return empty;
        }
    }
}
