/*
 * Abstract subclass of ImageFile that passes sourcePath and format unchanged to the base
 * constructor.
 */
namespace App.Ui
{

    internal abstract class NamedItemBase : ImageFile
    {
        public NamedItemBase(string sourcePath, FileFormat format) : base(sourcePath, format)
        {
        }

    }
}
