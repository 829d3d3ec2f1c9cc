/*
 * Holds the normal, focused and disabled images of a button state plus a drawing offset, and sets
 * the inherited size from the images.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui
{
    internal class ButtonImageSet : ButtonStateBase
    {
        private Image normalImage;
        private Image focusedImage;
        private Image disabledImage;
        private PointF offset;
        public ButtonImageSet(GainLevel gainLevel) : base(gainLevel)
        {
        }

        public void SetImages(Image normal, Image focused, Image disabled)
        {
            // All three images must match in size, because only one size is stored for the state;
            // a mismatch throws before any field changes.
            Size size = normal.Size;
            if (size != focused.Size || size != disabled.Size)
            {
                throw new ArgumentOutOfRangeError(OloLocalize.Translations.InternalError, "pNormal, pFocused and pDisabled must have the same size.", 1031, "XXXOLORwZMNSvMORfbEdwdzWLahkKbRwAAFSbuSzwgFpgggAvYCdeZyucnRIMgoIwbpxFOLOXXX", "Mon Oct 21 20:31:08 2019", "XXXOLOjfayxIcCpbSTwJamkZAHdgroWBGpAlnBzqfUFERejjECiBskSpYZPYwvnSloaYgfAxEfTOVUxGWgZTMaVOYnIxXrTOqPIOrRxInzvMiwuSYtoJdFJPsXnlpQqstMhagwJZFHYGXnpxTDMNOLOXXX");
            }
            this.normalImage = normal;
            this.focusedImage = focused;
            this.disabledImage = disabled;
            // The inherited size now follows the images.
            this.size = normal.Size;
        }

        public void SetOffset(PointF newOffset)
        {
            this.offset = newOffset;
        }
    }
}
