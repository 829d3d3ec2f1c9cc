/*
 * Tells whether an I/O message concerns opening a file or saving one.
 */
using System.Windows.Forms;

namespace DradaTor
{
    public enum eIOMessageCategory
    {
        OpeningFile = 0,
        SavingFile = 1
    };

}
