/*
 * Lists the tone mapping operators, numbered 0 to 4. Each carries a Description attribute whose
 * text can be read through DescriptionAttribute for display.
 */
using System.ComponentModel;

namespace DrabeVex
{
    /// <summary>
    ///
    /// This enum defines the different tone mapping operators.
    ///
    /// </summary>
    public enum eToneMappingOperator
    {
        /// <summary>
        /// None is 0, so a default-initialised field of this enum means no tone mapping.
        /// </summary>
        [Description("None")]
        kToneMappingOperator_None = 0,
        [Description("Auto Tone Mapper")]
        kToneMappingOperator_LocalSimple = 1,
        [Description("Local Tone Mapper")]
        kToneMappingOperator_LocalAdvanced = 2,
        [Description("Advanced Local Tone Mapper")]
        kToneMappingOperator_LocalExpert = 3,
        [Description("Global Tone Mapper")]
        kToneMappingOperator_Global = 4
    }
}
