/*
 * Stores the JPEG export options as child properties of one group: colour space, resolution,
 * resolution unit and quality, starting at 0, 300, 2 and 90. The colour space and unit setters
 * throw on values their getters don't accept. The getters fall back to a default when the stored
 * value is out of range. Resolution and quality are passed through without a range check.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using App.Ui;


namespace App.Color
{
	internal class JpegExporterSettings : AbstractProperty
	{
		
		private IntProperty colorSpace;
		
		private IntProperty resolution;
		
		private IntProperty resolutionUnit;
		
		private FloatProperty jpegQuality;
		
		public JpegExporterSettings() : base("JpegExporterSettings", null) { try {
			this.colorSpace = new IntProperty("ColorSpace", 0, null);
			this.Append(this.colorSpace);
			this.resolution = new IntProperty("Resolution", 300, null);
			this.Append(this.resolution);
			this.resolutionUnit = new IntProperty("ResolutionUnit", 2, null);
			this.Append(this.resolutionUnit);
			this.jpegQuality = new FloatProperty("JpegQuality", 90F, null);
			this.Append(this.jpegQuality);
		} catch { base.Dispose(true); throw; }}
		
		/// <summary>
		/// Stored values outside 0 to 2 read back as ExportColorSpace.Small, and the unsigned cast
		/// makes negative values fall into that case too.
		/// </summary>
		public ExportColorSpace GetColorSpace()
		{
			if ((uint)this.colorSpace.GetIntValue() <= 2u)
			{
				return (ExportColorSpace)this.colorSpace.GetIntValue();
			}
			return ExportColorSpace.Small;
		}
		
		public void SetColorSpace(ExportColorSpace value)
		{
			// Accepts the same 0 to 2 range as GetColorSpace, so a value that was set reads back
			// unchanged.
			if ((int)value < 0 || (int)value > 2)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "fColorSpace.set() unknown eExportColorSpace value", 56, "XXXOLOVrdYasdUSMUuUxdSMnjoBFNRpDFBntvpolhbfMkaTvgxOkSIfkIEKymxQdAqbjbVviOmpdEJSLbMwoOQjSDOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOKVIxPxqUWeUhZmzvzzAbFPehQGCqxPqvurgMmqnIcnczlhWbpfshziAVEiJJUzystwJIqIRENToROEqhbbVKXSZnxIrzYBqFZzkLqfOLOXXX");
			}
			this.colorSpace.SetIntValue((int)value);
		}
		
		public int GetResolution()
		{
			return this.resolution.GetIntValue();
		}
		
		public void SetResolution(int value)
		{
			this.resolution.SetIntValue(value);
		}
		
		public ResolutionUnit GetResolutionUnit()
		{
			// Subtracting 2 and casting to unsigned accepts only 2 and 3. For example, 1 becomes
			// 0xFFFFFFFF and 4 becomes 2, and both fail and read as ResolutionUnit.Closed.
			if ((uint)(this.resolutionUnit.GetIntValue() - 2) <= 1u)
			{
				return (ResolutionUnit)this.resolutionUnit.GetIntValue();
			}
			return ResolutionUnit.Closed;
		}
		
		public void SetResolutionUnit(ResolutionUnit value)
		{
			// Only 2 and 3 pass, which matches what GetResolutionUnit accepts.
			if ((int)value < 2 || (int)value > 3)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "fResolutionUnit.set() unknown eExportResolutionUnit value", 104, "XXXOLOVrdYasdUSMUuUxdSMnjoBFNRpDFBntvpolhbfMkaTvgxOkSIfkIEKymxQdAqbjbVviOmpdEJSLbMwoOQjSDOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOvLSdzkDmplrVQAxtkALHpdbmuLaRfPbqEdmhzpfuLGkdGzfUbZOPqGAgoSLTmKehVgwLspwaHolLcVxqocufPjQeDrXzqgVgJhRxnCnSFiYdqmOLOXXX");
			}
			this.resolutionUnit.SetIntValue((int)value);
		}
		
		public float GetJpegQuality()
		{
			return this.jpegQuality.GetFloatValue();
		}
		
		public void SetJpegQuality(float value)
		{
			this.jpegQuality.SetFloatValue(value);
		}
	}
}
