using System.Windows.Forms;
using OloLocalize;

namespace App.Color
{
	/// <summary>
	/// JPEG export settings: quality (0 to 100), colour space, resolution and artist information.
	/// </summary>
	internal class cJpegExportControl : ExportOptionsControl
	{
		public NumericUpDown Quality_Numeric;

		public cJpegExportControl()
		{
			Quality_Numeric = new NumericUpDown();
			Quality_Numeric.Minimum = 0;
			Quality_Numeric.Maximum = 100;
			AddRow(Translations._("Quality:"), Quality_Numeric);
			AddCommonRows();
		}

		public void LoadSettings(JpegExporterSettings settings)
		{
			Quality_Numeric.Value = (decimal)System.Math.Max(0f, System.Math.Min(100f, settings.GetJpegQuality()));
			LoadCommon(settings.GetColorSpace(), settings.GetResolution(), settings.GetResolutionUnit());
		}

		public void SaveSettings(JpegExporterSettings settings)
		{
			settings.SetJpegQuality((float)Quality_Numeric.Value);
			settings.SetColorSpace((ExportColorSpace)ColorSpace_ComboBox.SelectedIndex);
			settings.SetResolution((int)Resolution_Numeric.Value);
			settings.SetResolutionUnit(GetResolutionUnit());
		}
	}
}
