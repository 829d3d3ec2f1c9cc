/*
 * Gives typed access to bitmaps stored in the assembly's embedded resources. A single
 * ResourceManager for the base name ImageAssets.ImageResources is created on the first lookup and
 * kept in a static field. Each getter asks it for one named object in resourceCulture and casts
 * the result to Bitmap.
 */
using System.Runtime.CompilerServices;
using System.Resources;

namespace ImageAssets
{
  internal class ImageResources
    {
        private static System.Resources.ResourceManager resourceManager;

        /// <summary>
        /// This field is never assigned here, so it stays null, and ResourceManager lookups then
        /// use the current UI culture.
        /// </summary>
        private static System.Globalization.CultureInfo resourceCulture;

        internal ImageResources()
        {
        }

        /// <summary>
        /// Creates the manager lazily on the first call and returns the cached one on every later
        /// call.
        /// </summary>
        internal static System.Resources.ResourceManager GetResourceManager()
        {
            if (object.ReferenceEquals(resourceManager, null))
            {
                System.Resources.ResourceManager temp = new System.Resources.ResourceManager("ImageAssets.ImageResources", typeof(ImageResources).Assembly);
                resourceManager = temp;
            }
            return resourceManager;
        }

        /// <summary>
        /// GetObject yields null when no resource has this name, and the cast passes that through
        /// as a null Bitmap; a resource of another type makes the cast throw InvalidCastException.
        /// The other getters follow the same pattern with their own names.
        /// </summary>
        internal static System.Drawing.Bitmap GetAboutEclipseHdrImage()
        {
            object obj = GetResourceManager().GetObject("About_Eclipse_HDR", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        internal static System.Drawing.Bitmap GetAboutEclipseHdrProImage()
        {
            object obj = GetResourceManager().GetObject("About_Eclipse_HDR_PRO", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        internal static System.Drawing.Bitmap GetGettingStartedImage()
        {
            object obj = GetResourceManager().GetObject("Getting_Started", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        internal static System.Drawing.Bitmap GetIconFlipXImage()
        {
            object obj = GetResourceManager().GetObject("IconFlipX", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        internal static System.Drawing.Bitmap GetIconFlipYImage()
        {
            object obj = GetResourceManager().GetObject("IconFlipY", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        internal static System.Drawing.Bitmap GetIconRot270Image()
        {
            object obj = GetResourceManager().GetObject("IconRot270", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        internal static System.Drawing.Bitmap GetIconRot90Image()
        {
            object obj = GetResourceManager().GetObject("IconRot90", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        internal static System.Drawing.Bitmap GetIconWhiteBalancePeekImage()
        {
            object obj = GetResourceManager().GetObject("IconWhiteBalancePeek", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        internal static System.Drawing.Bitmap GetIconZoomImage()
        {
            object obj = GetResourceManager().GetObject("IconZoom", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

    }
}
