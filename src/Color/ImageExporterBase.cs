using System;

namespace App.Color
{
	internal abstract class ImageExporterBase
	{
		/// <summary>
		/// Renderers receive the context by reference so they can update it for the caller.
		/// </summary>
		public delegate void RenderCallback(int index, RenderColorSpace colorSpace, ref ImageBuffer context);

		/// <summary>
		/// Hands the writer's setters the tags of an exported file: the program, the time of the
		/// export, the artist and copyright when they are to be added, and the camera and exposure
		/// of the source image as far as its metadata holds them.
		/// </summary>
		protected static void WriteTags(string software, ArtistInfo artistInfo, MetaData metaData, Action<string> setSoftware, Action<DateTime> setDateTime, Action<string> setArtist, Action<string> setCopyright, Action<string, string> setCamera, Action<double> setExposureTime, Action<double> setFNumber, Action<int> setIso, Action<double> setExposureBias, Action<DateTime> setDateTimeOriginal)
		{
			setSoftware(software);
			setDateTime(DateTime.Now);
			if (artistInfo.GetAddArtistInfo())
			{
				setArtist(artistInfo.GetArtistName());
				setCopyright(artistInfo.GetArtistCopyright());
			}
			if (metaData == null)
			{
				return;
			}
			if (metaData.GetCameraName() != null)
			{
				setCamera("", metaData.GetCameraName());
			}
			if (metaData.HasExposureTime())
			{
				setExposureTime(metaData.ExposureTime());
			}
			if (metaData.HasFNumber())
			{
				setFNumber(metaData.FNumber());
			}
			if (metaData.HasIso())
			{
				setIso((int)metaData.Iso());
			}
			if (metaData.HasExposureBias())
			{
				setExposureBias(metaData.ExposureBias());
			}
			DateTime taken = DateTime.MinValue;
			if (metaData.HasDateTime() && App.Ui.ExifRecord.TryParseDateTime(metaData.GetDateTimeText(), ref taken))
			{
				setDateTimeOriginal(taken);
			}
		}
	}
}
