/*
 * Empty abstract base shared by entry lists such as HexEntryList.
 */
namespace App.Ui
{
    internal abstract class EntryListBase
    {
        public EntryListBase()
        {
        }
    }
}
