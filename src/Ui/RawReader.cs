using System;
using System.Drawing;
using App.Color;

namespace App.Ui
{
	/// <summary>Reads a camera raw file's EXIF record and embedded preview through the engine's raw reader.</summary>
	internal class RawReader : IDisposable
	{
		private CameraRawReader reader;

		private string path;

		public RawReader(string path)
		{
			this.path = path;
			reader = new CameraRawReader(path);
		}

		/// <summary>
		/// Replaces info with the file's EXIF record (a MetaData). A file that is not a readable raw
		/// file throws CorruptedFileException.
		/// </summary>
		public ReadResult ReadInfo(ref ExifRecord info)
		{
			using (ExifEntryList list = reader.GetMetaData())
			{
				LowDynamicImageFile.ThrowOnStatus(list == null ? (int)ReadResult.Unreadable : 0, path);
				info = ExifRecord.FromNative(list);
			}
			return ReadResult.Success;
		}

		/// <summary>Sets preview to a copy of the embedded preview (in the sensor's orientation) when there is one.</summary>
		public ReadResult ReadPreview(ref Bitmap preview)
		{
			int status = 0;
			using (Bitmap8 bitmap = reader.ReadPreview(ref status))
			{
				if (bitmap != null)
				{
					using (Bitmap view = BitmapConverter.ToBitmap(bitmap))
					{
						preview = ImageResampler.CloneBitmap(view);
					}
				}
			}
			return (ReadResult)status;
		}

		public void Dispose()
		{
			reader.Dispose();
		}
	}
}
