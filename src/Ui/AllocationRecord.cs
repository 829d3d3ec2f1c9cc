/*
 * Holds one tracked address range with its label, allocation and deletion times and allocation
 * stack trace, and turns it into report text; the memory report appends each record's detailed
 * text.
 */
using System;

namespace App.Ui
{
    internal class AllocationRecord
    {
        public uint StartAddress;

        public uint EndAddress;

        public string Label;

        public bool IsDeleted;

        public DateTime AllocTime;

        public string AllocStackTrace;

        public DateTime DeleteTime;

        public string Describe()
        {
            // Addresses print as uppercase hex, e.g. label buf with 4096 and 4351 gives "buf:
            // 0x1000 - 0x10FF".
            return string.Format("{0}: 0x{1:X} - 0x{2:X}", this.Label, this.StartAddress, this.EndAddress);
        }

        public string DescribeDetailed(bool includeDeleted)
        {
            // Stays null for a deleted record when includeDeleted is false, so such a record adds
            // no text of its own.
            string str = null;
            if (this.IsDeleted)
            {
                if (includeDeleted)
                {
                    str = this.Describe();
                    str = str + string.Format("Alloc Time: {2} - Delete Time: {3}", new object[] { this.Label, this.StartAddress, this.AllocTime, this.DeleteTime }) + Environment.NewLine;
                }
            }
            else
            {
                str = this.Describe() + Environment.NewLine;
                str = str + string.Format("* Alloc Time: {0}", this.AllocTime) + Environment.NewLine;
                str = str + string.Format("* Alloc Stack Trace:{0}{1}", Environment.NewLine, this.AllocStackTrace) + Environment.NewLine;
            }
            return str;
        }
    }
}
