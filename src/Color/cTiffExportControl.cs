using System.Windows.Forms;
using OloLocalize;

namespace App.Color
{
	/// <summary>
	/// TIFF export settings: 8 or 16 bits per channel, compression, colour space, resolution and
	/// artist information.
	/// </summary>
	internal class cTiffExportControl : ExportOptionsControl
	{
		public ComboBox BitDepth_ComboBox;

		public ComboBox Compression_ComboBox;

		public cTiffExportControl()
		{
			BitDepth_ComboBox = AddComboBox(Translations._("Bits per channel:"), "8", "16");
			Compression_ComboBox = AddComboBox(Translations._("Compression:"), Translations._("None"), "LZW");
			AddCommonRows();
		}

		public void LoadSettings(TiffExportSettings settings)
		{
			BitDepth_ComboBox.SelectedIndex = (settings.GetBitDepth() == 16) ? 1 : 0;
			Compression_ComboBox.SelectedIndex = (int)settings.GetCompression();
			LoadCommon(settings.GetColorSpace(), settings.GetResolution(), settings.GetResolutionUnit());
		}

		public void SaveSettings(TiffExportSettings settings)
		{
			settings.SetBitDepth((BitDepth_ComboBox.SelectedIndex == 1) ? 16 : 8);
			settings.SetCompression((TiffCompression)Compression_ComboBox.SelectedIndex);
			settings.SetColorSpace((ExportColorSpace)ColorSpace_ComboBox.SelectedIndex);
			settings.SetResolution((int)Resolution_Numeric.Value);
			settings.SetResolutionUnit(GetResolutionUnit());
		}
	}
}
