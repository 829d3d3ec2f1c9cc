/*
 * Holds a named, weighted, tagged 32-bit value and its hex text form.
 */
using System.Globalization;

namespace App.Ui
{
    internal class HexEntry
    {
        public string Name;

        public string Tag;

        public uint Value;

        public float Weight;

        public HexEntry(string name, float weight, string tag)
        {
            this.Name = name;
            this.Tag = tag;
            this.Value = 2147483648;
            this.Weight = weight;
        }

        public string GetHexValue()
        {
            // Eight lowercase zero-padded digits, e.g. 255 gives 000000ff.
            return string.Format("{0:x8}", this.Value);
        }

        public void SetHexValue(string hex)
        {
            // Takes bare hex digits without a 0x prefix; text above FFFFFFFF throws
            // OverflowException.
            this.Value = uint.Parse(hex, NumberStyles.HexNumber);
        }
    }
}
