/*
 * Builds an HDR stack document as a property tree: a single HdrImageStack child holds one
 * StackImageItem per source image. Each item keeps its path, orientation, EV and dX/dY values as
 * child properties created with the inherited owner, the history manager passed to the base. Three
 * fill methods rebuild the stack from a high-dynamic-range file, a low-dynamic-range file, or an
 * image selection sorted by exposure. Each fill method clears the stack first, so it replaces the
 * content rather than adding to it. The equality checks compare stored values, not object
 * identity.
 */
using App.Ui;
using App.Color;

namespace App.Presets {
//=========================================================================================

   internal class StackImageItem : AbstractProperty {
      public PathProperty ImageProperty;
      public IntProperty OrientationProperty;
      public FloatProperty EvProperty;
      public FloatProperty DxProperty;
      public FloatProperty DyProperty;

      /// <summary>
      /// Appends the children in the fixed order Image, Orientation, EV, dX, dY, all under the
      /// inherited owner. If any step throws, constructed stays false and the finally block
      /// disposes the base, which releases the children already appended.
      /// </summary>
      public StackImageItem( string pID, HistoryManager pHistory, string pImagePath,
                             ExifOrientation pOrientation, float pEv, float pDx, float pDy )
         : base( pID, pHistory ) {

         bool constructed = false;
         try {
            PathProperty image = new PathProperty( "Image", pImagePath, owner );
            ImageProperty = image;
            Append( image );

            IntProperty orientation = new IntProperty( "Orientation", (int)pOrientation, owner );
            OrientationProperty = orientation;
            Append( orientation );

            FloatProperty ev = new FloatProperty( "EV", pEv, owner );
            EvProperty = ev;
            Append( ev );

            FloatProperty dx = new FloatProperty( "dX", pDx, owner );
            DxProperty = dx;
            Append( dx );

            FloatProperty dy = new FloatProperty( "dY", pDy, owner );
            DyProperty = dy;
            Append( dy );

            constructed = true;
         }
         finally {
            if( !constructed )
               base.Dispose( true );
         }
      }

      /// <summary>
      /// Compares all five values exactly, using plain float equality for EV and the offsets, so
      /// 0.5f and 0.50001f count as different. A null argument returns false.
      /// </summary>
      public bool IsSameAs( StackImageItem other ) {
         if( other == null )
            return false;
         if( ImageProperty.GetPathValue() != other.ImageProperty.GetPathValue() )
            return false;
         if( OrientationProperty.GetIntValue() != other.OrientationProperty.GetIntValue() )
            return false;
         if( EvProperty.GetFloatValue() != other.EvProperty.GetFloatValue() )
            return false;
         if( DxProperty.GetFloatValue() != other.DxProperty.GetFloatValue() )
            return false;
         if( DyProperty.GetFloatValue() != other.DyProperty.GetFloatValue() )
            return false;
         return true;
      }
   }

   //=================================================================================

   internal class HdrStackDocument : AbstractProperty {
      public HdrImageStack Stack;

      /// <summary>
      /// Creates the only child, the stack, under the history owner. It uses the same constructed
      /// flag and finally block as StackImageItem, so a failed build is disposed.
      /// </summary>
      public HdrStackDocument( string pID, HistoryManager pHistory )
         : base( pID, pHistory ) {

         bool constructed = false;
         try {
            HdrImageStack stack = new HdrImageStack( "HDRImageStack", owner );
            Stack = stack;
            Append( stack );
            constructed = true;
         }
         finally {
            if( !constructed )
               base.Dispose( true );
         }
      }

      public bool IsSameAs( HdrStackDocument other ) {
         if( other == null )
            return false;
         // Equality is decided entirely by the stack's own SameAs comparison of its items.
         return Stack.SameAs( other.Stack );
      }

      /// <summary>
      /// Replaces the stack content with one item for the file's source path. No metadata is read
      /// here, so orientation is fixed at ExifOrientation.Started and EV, dX and dY are all zero.
      /// </summary>
      public void AddFromFile( HighDynamicImageFile source ) {
         Stack.ClearChildren();
         string path = source.GetSourcePath();
         Stack.Append( new StackImageItem( "HDRImageStackItem", owner, path, ExifOrientation.Started, 0f, 0f, 0f ) );
      }

      public void AddFromItemSource( LowDynamicImageFile source ) {
         Stack.ClearChildren();
         string path = source.GetSourcePath();
         // Unlike AddFromFile, the orientation comes from the file's metadata; EV and the offsets
         // still start at zero.
         ExifOrientation orientation = source.GetMetaData().GetOrientation();
         Stack.Append( new StackImageItem( "HDRImageStackItem", owner, path, orientation, 0f, 0f, 0f ) );
      }

      public void AddSorted( ImageSelection selection ) {
         int count = selection.GetCount();
         ImageItem[] images = new ImageItem[count];
         ImageItem[] sorted = new ImageItem[count];

         for( int i = 0; i < count; i++ )
            images[i] = selection.GetImage( i );

         // order by ascending exposure value
         for( int n = 0; n < count; n++ ) {
            // Selection sort: each of the count passes scans for the lowest ExposureValue among
            // the items not yet taken. Because the test is strict less-than, ties keep selection
            // order. Example: EVs 2, -1, 0 are placed as -1, 0, 2.
            int lowestIndex = 0;
            float lowestEv = 1e+10f;
            for( int j = 0; j < count; j++ ) {
               if( images[j] != null && images[j].ExposureValue < lowestEv ) {
                  lowestEv = images[j].ExposureValue;
                  lowestIndex = j;
               }
            }
            sorted[n] = images[lowestIndex];
            // Nulling the slot marks the image as taken, so later passes skip it.
            images[lowestIndex] = null;
         }

         Stack.ClearChildren();
         for( int i = 0; i < count; i++ ) {
            ImageItem image = sorted[i];
            // The item's EV property receives ExposureOffset, not the ExposureValue used for
            // sorting. dX and dY start at zero.
            Stack.Append( new StackImageItem( "HDRImageStackItem", owner, image.SourcePath, image.Orientation, image.ExposureOffset, 0f, 0f ) );
         }
      }
   }

//=========================================================================================

} // namespace App.Presets
