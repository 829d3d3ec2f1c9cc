/*
 * Keeps an ordered list of hex entries and joins them into one summary string.
 */
using System.Collections.Generic;

namespace App.Ui
{
    internal partial class HexEntryList : EntryListBase
    {
        private List<HexEntry> entries;

        /// <summary>
        /// Starts empty; CreateDefault passes neither an owner nor the flag.
        /// </summary>
        private HexEntryList(object owner, bool flag)
        {
            this.entries = new List<HexEntry>();
        }

        public static HexEntryList CreateDefault()
        {
            return new HexEntryList(null, false);
        }

        public string Summary
        {
            get
            {
                string str = "";
                for (int index = 0; index < this.entries.Count; index++)
                {
                    // Each entry adds name:hex with a dash between entries, e.g. A at 1 and B at
                    // 255 give A:00000001-B:000000ff; an empty list gives an empty string.
                    str = str + string.Format("{0}:{1}", new object[] { this.entries[index].Name, this.entries[index].GetHexValue() });
                    if (index < this.entries.Count - 1)
                    {
                        str = string.Concat(str, "-");
                    }
                }
                return str;
            }
        }
    }
}
