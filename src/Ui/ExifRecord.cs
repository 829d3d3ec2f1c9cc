using System;
using System.Globalization;
using System.Runtime.InteropServices;
using App.Color;

namespace App.Ui
{
	/// <summary>
	/// The EXIF record of an image file (each value may be missing) and the exposure maths of a
	/// bracketed set.
	/// </summary>
	internal class ExifRecord
	{
		private float? exposureTime;

		private float? fNumber;

		private float? iso;

		private float? exposureBias;

		private ExifOrientation? orientation;

		private int? width;

		private int? height;

		private string cameraName;

		private string dateTime;

		public bool HasExposureTime()
		{
			return exposureTime.HasValue;
		}

		/// <summary>In seconds.</summary>
		public float ExposureTime()
		{
			return exposureTime.GetValueOrDefault();
		}

		public bool HasFNumber()
		{
			return fNumber.HasValue;
		}

		public float FNumber()
		{
			return fNumber.GetValueOrDefault();
		}

		public bool HasIso()
		{
			return iso.HasValue;
		}

		public float Iso()
		{
			return iso.GetValueOrDefault();
		}

		public bool HasExposureBias()
		{
			return exposureBias.HasValue;
		}

		/// <summary>In EV; positive values were exposed brighter.</summary>
		public float ExposureBias()
		{
			return exposureBias.GetValueOrDefault();
		}

		public bool HasOrientation()
		{
			return orientation.HasValue;
		}

		/// <summary>The EXIF orientation code (Started = 1 = upright); Started when the file has none.</summary>
		public ExifOrientation GetOrientation()
		{
			return orientation ?? ExifOrientation.Started;
		}

		public void SetOrientation(ExifOrientation value)
		{
			orientation = value;
		}

		/// <summary>The camera model, or null.</summary>
		public string GetCameraName()
		{
			return cameraName;
		}

		public bool HasDateTime()
		{
			return dateTime != null;
		}

		/// <summary>The capture date in the EXIF form "YYYY:MM:DD HH:MM:SS".</summary>
		public string GetDateTimeText()
		{
			return dateTime;
		}

		public bool HasWidth()
		{
			return width.HasValue;
		}

		public int GetWidth()
		{
			return width.GetValueOrDefault();
		}

		public bool HasHeight()
		{
			return height.HasValue;
		}

		public int GetHeight()
		{
			return height.GetValueOrDefault();
		}

		/// <summary>
		/// The exposure value of a shot, log2(N² / t): one more stop of light gives one less.
		/// </summary>
		public static double RatioTv(float shutter, float fNumber)
		{
			return Math.Log((double)fNumber * fNumber / shutter, 2.0);
		}

		/// <summary>The same referred to ISO 100: doubling the ISO speed counts as one stop more light.</summary>
		public static double RatioDv(float shutter, float fNumber, float iso)
		{
			return RatioTv(shutter, fNumber) - Math.Log(iso / 100.0, 2.0);
		}

		public static bool TryParseDateTime(string text, ref DateTime value)
		{
			return DateTime.TryParseExact(text, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
		}

		/// <summary>
		/// Reads the entries of a reader's metadata list (see ExifEntry.GetValue); the date
		/// taken wins over the file date, a size in the Exif IFD over the image's own.
		/// </summary>
		public static unsafe MetaData FromNative(ExifEntryList list)
		{
			ExifRecord info = new MetaData();
			for (ExifEntry entry = list.GetFirst(); entry != null; entry = entry.GetNext())
			{
				int ifd, type, count;
				ushort tag;
				byte* value = entry.GetValue(out ifd, out tag, out type, out count);
				string text = (type == 2) ? Marshal.PtrToStringAnsi((IntPtr)value).Trim() : null;
				double number = Number(type, value);
				switch (tag)
				{
				case 0x0110:
					info.cameraName = text;
					break;
				case 0x0132:
					info.dateTime = info.dateTime ?? text;
					break;
				case 0x9003:
					info.dateTime = text;
					break;
				case 0x0112:
					if (number >= 1.0 && number <= 8.0)
					{
						info.orientation = (ExifOrientation)(int)number;
					}
					break;
				case 0x829A:
					info.exposureTime = (float)number;
					break;
				case 0x829D:
					info.fNumber = (float)number;
					break;
				case 0x8827:
					info.iso = (float)number;
					break;
				case 0x9204:
					info.exposureBias = (float)number;
					break;
				case 0x0100:
				case 0xA002:
					info.width = (ifd == 1 || info.width == null) ? (int)number : info.width;
					break;
				case 0x0101:
				case 0xA003:
					info.height = (ifd == 1 || info.height == null) ? (int)number : info.height;
					break;
				}
			}
			return (MetaData)info;
		}

		/// <summary>The first element of an entry's value as a number (TIFF types 1 to 12).</summary>
		private static unsafe double Number(int type, byte* value)
		{
			switch (type)
			{
			case 3:
				return *(ushort*)value;
			case 4:
				return *(uint*)value;
			case 5:
				return (double)((uint*)value)[0] / ((uint*)value)[1];
			case 8:
				return *(short*)value;
			case 9:
				return *(int*)value;
			case 10:
				return (double)((int*)value)[0] / ((int*)value)[1];
			case 11:
				return *(float*)value;
			case 12:
				return *(double*)value;
			default:
				return *value;
			}
		}
	}
}
