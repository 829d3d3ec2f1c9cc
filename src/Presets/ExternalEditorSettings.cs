/*
 * Groups two external-editor preferences, an editor path and an export file type, as child
 * properties of a named property set. The constructor creates and appends both children. If
 * anything throws before the flag is set, the finally block disposes the partly built object. The
 * typed ExportFileType accessor maps out-of-range stored values to Value0 on read and throws on
 * writes outside Value0 and Value1.
 */
using App.Ui;
using OloLocalize;

namespace App.Presets
{
    internal class ExternalEditorSettings : AbstractProperty
    {
        // Fields
        private StringProperty editorPath;
        private IntProperty exportFileType;

        // Methods
        public ExternalEditorSettings()
            : base("ExternalEditorPrefs", null)
        {
            bool constructed = false;
            try
            {
                // Defaults are a fixed executable name for the path and 0 for the export type.
                StringProperty pathProperty = new StringProperty("EditorPath", "Photoshop.exe", null);
                this.editorPath = pathProperty;
                this.Append(pathProperty);
                IntProperty typeProperty = new IntProperty("ExportFileType", 0, null);
                this.exportFileType = typeProperty;
                this.Append(typeProperty);
                // Reached only when both children are appended. Otherwise the finally block
                // disposes this object.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    this.Dispose(true);
                }
            }
        }

        public ExternalEditorExportFileType ExportFileType
        {
            get
            {
                int value = this.exportFileType.GetIntValue();
                // A stored value outside 0 to 1, for example 5, reads back as Value0 rather than
                // throwing.
                if (value >= 0 && value <= 1)
                {
                    return (ExternalEditorExportFileType)value;
                }
                return ExternalEditorExportFileType.Value0;
            }
            set
            {
                // Writes are strict where reads are lenient: only Value0 and Value1 are ever
                // stored.
                if ((value < ExternalEditorExportFileType.Value0) || (value > ExternalEditorExportFileType.Value1))
                {
                    throw new InvalidOperationError(Translations.InternalError, "fExportFileType.set() unknown eExternalEditorExportFileType value", 0x42, "XXXOLOLgpQIXYKodpwaGnpFgmgXalIekIQVmhtUxchddySKkDdnhgXnITBHTqiJWTFwFxLrjPxEFDXfjLFOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOHrbZLrDilGdlBuIzGzxDRaPeBbRFndKAHVLeNStQNuSWHuktOEenLwsdShHMHlzPCcikmKhTKyABDeSupVsntuMXKxKJothZfnljKdkCwSTZfhdOLOXXX");
                }
                this.exportFileType.SetIntValue((int) value);
            }
        }

        public string EditorPath
        {
            get
            {
                return this.editorPath.GetStringValue();
            }
            set
            {
                // No check here, so null or empty strings pass straight to the string property.
                this.editorPath.SetStringValue(value);
            }
        }
    }
}
