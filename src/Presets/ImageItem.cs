/*
 * Holds one selected image as a row of editable exposure data. ValueColumn pairs a number with a
 * flag that says whether the number is known, and ImageItem fills four such columns, plus
 * orientation, camera name and a small thumbnail, from a decoded image's EXIF record.
 * ImageSelection reads and replaces these columns, writes ExposureValue and ExposureOffset into
 * each item, and uses Clone to take and restore list snapshots for undo.
 */
using System.Drawing;
using App.Ui;
using OloLocalize;
using App.Color;

namespace App.Presets
{
    /// <summary>
    /// A number paired with a flag; when HasValue is false, Value carries no meaning and ImageItem
    /// leaves it at 0.
    /// </summary>
    class ValueColumn
    {
        public float Value;
        public bool  HasValue;

        /// <summary>
        /// Copy constructor, used so that a stored column never shares its object with the caller
        /// or with another item.
        /// </summary>
        public ValueColumn( ValueColumn pTheColumn ) {
            this.Value = pTheColumn.Value;
            this.HasValue = pTheColumn.HasValue;
        }

        public ValueColumn( float fValue, bool bHasValue ) {
            this.Value    = fValue;
            this.HasValue = bHasValue;
        }

        public ValueColumn() {

        }
    }

    class ImageItem
    {
        public string SourcePath;
        public Bitmap Thumbnail;
        /// <summary>
        /// Each exposure column is its own ValueColumn object; ImageSelection.GetColumn hands these
        /// objects out directly, while SetColumn replaces them with copies.
        /// </summary>
        public ValueColumn ShutterSpeed;
        public ValueColumn FNumber;
        public ValueColumn Iso;
        public ValueColumn ExposureCompensation;
        public ExifOrientation Orientation;
        public string  DisplayName;
        /// <summary>
        /// Filled by ImageSelection.UpdateStatus, not by the constructors; ExposureOffset is
        /// relative to a reference image or is the negated compensation value.
        /// </summary>
        public float   ExposureValue, ExposureOffset;

        // Constructor/destructor
        public ImageItem() {

        }

        /// <summary>
        /// Accepts only LowDynamicImageFile inputs and throws for any other ImageFile. EXIF fields
        /// that are absent stay at 0 with HasValue false, so the user can enter them later.
        /// </summary>
        public ImageItem( ImageFile pInfo ) {
            LowDynamicImageFile pImageInfo;
            ExifRecord pExifInfo;

            // as yields null for any other type, which leads to the ArgumentError below instead of
            // a cast exception.
            pImageInfo = pInfo as LowDynamicImageFile;
            if ( null == pImageInfo ) {
                throw new ArgumentError( Translations.InternalError, "The pImageFileInfo argument in cHDRBuilderItem::cHDRBuilderItem() has an invalid type.", 1181, "XXXOLOPLcHvIFPfNsLkFBUtOLOXXX", "Fri Oct 18 19:43:30 2019", "XXXOLOqwyGNiFxNMWNWEJeCqMCdMSyiePnGGVdIoViQUUAIVpYCCYOfBNsmesCjQCyovfIGyNiDlaGKJOxcmqOLOXXX" );
            }

            SourcePath = pInfo.GetSourcePath();
            // A thumbnail is made only for TIFF/JPEG files that loaded without error. Otherwise
            // Thumbnail stays null, and Clone handles that case.
            if ( ( pImageInfo.IsProcessed() ) && ( !pImageInfo.IsInaccessible() ) && ( !pImageInfo.IsCorrupted() )
                    && ( ( pImageInfo.IsTiff() ) || ( pImageInfo.IsJpeg() ) ) ) {
                Thumbnail = ImageResampler.Resize( pImageInfo.GetThumbnail(), 46 );
            }

            pExifInfo = pImageInfo.GetMetaData();
            // Each flag is set from EXIF presence first, and the value is read below only when
            // that flag is true, so absent tags are never read.
            ShutterSpeed         = new ValueColumn( 0.0f, (pExifInfo.HasExposureTime()) );
            FNumber              = new ValueColumn( 0.0f, (pExifInfo.HasFNumber()) );
            Iso                  = new ValueColumn( 0.0f, (pExifInfo.HasIso()) );
            ExposureCompensation = new ValueColumn( 0.0f, (pExifInfo.HasExposureBias()) );
            if ( true == ShutterSpeed.HasValue ) {
                ShutterSpeed.Value = pExifInfo.ExposureTime( );
            }
            if ( true == FNumber.HasValue ) {
                FNumber.Value = pExifInfo.FNumber( );
            }
            if ( true == Iso.HasValue ) {
                Iso.Value = pExifInfo.Iso();
            }
            if ( true == ExposureCompensation.HasValue ) {
                ExposureCompensation.Value = pExifInfo.ExposureBias( );
            }

            if ( pExifInfo.HasOrientation() ) {
                Orientation = pExifInfo.GetOrientation();
            } else {
                // Images without an orientation tag fall back to ExifOrientation.Started.
                Orientation = ExifOrientation.Started;
            }

            DisplayName = pExifInfo.GetCameraName( );
        }

        public ImageItem Clone() {
            ImageItem    pDuplicate;
            Bitmap        pBitmap;

            // The parameterless constructor leaves every field at its default, so only the fields
            // copied below are set on the duplicate.
            pDuplicate = new ImageItem( );

            pDuplicate.SourcePath = SourcePath;
            // New ValueColumn objects keep later edits to the copy from reaching the original, and
            // the reverse.
            pDuplicate.ShutterSpeed = new ValueColumn( ShutterSpeed );
            pDuplicate.FNumber = new ValueColumn( FNumber );
            pDuplicate.Iso = new ValueColumn( Iso );
            pDuplicate.ExposureCompensation = new ValueColumn( ExposureCompensation );
            pDuplicate.Orientation = Orientation;
            pBitmap = Thumbnail;
            if ( null != pBitmap ) {
                // new Bitmap gives the duplicate its own bitmap object instead of sharing the
                // original's; a null thumbnail stays null.
                pDuplicate.Thumbnail = new Bitmap( pBitmap );
            }

            return pDuplicate;
        }
    }
}
