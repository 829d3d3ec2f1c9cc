/*
 * Builds the tone-mapping settings of an image pyramid and keeps its per-level render passes in
 * step with a shared HDR project. The constructor creates the settings, registers each with the
 * base pyramid in a fixed order, and then fills each level slot with a ToneMappingPass bound to
 * that project. The settings cover operator choice, contrast, exposure, colour, white balance, duo
 * tone and five control-point curves. Rotate and flip calls change the pixel levels first, raise a
 * change notice and then write the matching EXIF orientation back to the project. GetRenderOutput
 * reads level 0, and Dispose releases the passes and curves before the base cleanup runs.
 */
using System;

namespace App.Presets
{
    /// <summary>
    /// Each public setting field holds the same object that was passed to base.Append, so the field
    /// and the registered entry share state. The fields are assigned only in the constructor, and
    /// the five curves are set to null again by ReleaseResources.
    /// </summary>
    internal class HdrRenderer : ImagePyramid
    {
        /// <summary>
        /// Shared with every ToneMappingPass created in the constructor, and read and written by
        /// the rotate and flip methods to keep its orientation in step with the pixels.
        /// </summary>
        private HdrProject project;

        /// <summary>
        /// Starts as kToneMappingOperator_LocalAdvanced when the renderer is built.
        /// </summary>
        public ToneMappingOperatorProperty toneMappingOperator;

        public Ui.FloatProperty GlobalContrast;

        public Ui.FloatProperty DetailContrast;

        public Ui.BoolProperty AutoContrast;

        public Ui.FloatProperty HdrContrast;

        public Ui.BoolProperty AutoExposure;

        public Ui.BoolProperty AutoSaturation;

        public Ui.FloatProperty HdrExposure;

        public Ui.FloatProperty HdrFineExposure;

        public Ui.FloatProperty DetailSize;

        public Ui.FloatProperty DetailThreshold;

        public Ui.FloatProperty EdgeSharpen;

        public Ui.BoolProperty PanoramaMode;

        public Ui.FloatProperty BasicStrength;

        public Ui.FloatProperty GlobalOperatorStrength;

        public Ui.FloatProperty GlobalOperatorCompression;

        /// <summary>
        /// The four coefficients TMA to TMD are created without a translated label and each starts
        /// at 1.
        /// </summary>
        public Ui.FloatProperty ToneMappingCoefficientA;

        public Ui.FloatProperty ToneMappingCoefficientB;

        public Ui.FloatProperty ToneMappingCoefficientC;

        public Ui.FloatProperty ToneMappingCoefficientD;

        public Ui.FloatProperty BaseExposure;

        public Ui.FloatProperty BrightnessLevel;

        public Ui.FloatProperty ContrastLevel;

        public Ui.FloatProperty SaturationLevel;

        /// <summary>
        /// Seeded from Color.WhitePoint.GetWhitePoint in the constructor and later changed through
        /// SetWhiteBalancePoint.
        /// </summary>
        public Color.ColorParameter WhiteBalance;

        public Ui.BoolProperty UseRawLinearCurve;

        public Color.ControlPointSettings BrightnessCurve;

        public Color.ControlPointSettings SaturationCurve;

        /// <summary>
        /// The three hue curves start as flat lines at 0.5 across the whole range from x 0 to x 1;
        /// see the constructor.
        /// </summary>
        public Color.ControlPointSettings HueToHueCurve;

        public Color.ControlPointSettings HueToSaturationCurve;

        public Color.ControlPointSettings HueToIntensityCurve;

        public Ui.BoolProperty DuoToneEnabled;

        public Color.HsbColor DuoToneFirstColor;

        public Color.HsbColor DuoToneSecondColor;

        public Ui.FloatProperty DuoToneMix;

        public Ui.BoolProperty NaturalMode;

        /// <summary>
        /// levelCount goes to the base class, and the loop at the end fills one ToneMappingPass per
        /// slot of this.levels, for indices 0 up to Length minus 1.
        /// </summary>
        public HdrRenderer(Ui.HistoryManager history, int levelCount, HdrProject hdrProject) : base("HDRRenderer", history, levelCount)
        {
            // Both coordinates start at 0 and are overwritten by the ref call before the white
            // balance property is built.
            float whiteX = 0f;
            float whiteY = 0f;
            // Set to true only as the last step of the try block. While it stays false, the
            // finally block treats the object as half built and runs the base cleanup.
            bool constructed = false;
            // Inside checked, integer overflow, such as in index++, throws OverflowException
            // instead of wrapping.
            checked
            {
                try
                {
                    // The project is stored first because each ToneMappingPass created at the end
                    // of the constructor receives it.
                    this.project = hdrProject;
                    ToneMappingOperatorProperty operatorProperty = new ToneMappingOperatorProperty("TMOperator", OloLocalize.Translations._("Operator"), DrabeVex.eToneMappingOperator.kToneMappingOperator_LocalAdvanced, base.owner);
                    this.toneMappingOperator = operatorProperty;
                    // Append registers each setting with the base pyramid, and registration
                    // follows the order of these calls.
                    base.Append(operatorProperty);
                    Ui.FloatProperty basicStrength = new Ui.FloatProperty("TMBasicStrength", OloLocalize.Translations._("TM Strength"), 0f, base.owner);
                    this.BasicStrength = basicStrength;
                    base.Append(basicStrength);
                    Ui.FloatProperty globalContrast = new Ui.FloatProperty("TMGlobalContrast", OloLocalize.Translations._("TM Strength"), 0f, base.owner);
                    this.GlobalContrast = globalContrast;
                    base.Append(globalContrast);
                    Ui.FloatProperty detailContrast = new Ui.FloatProperty("TMDetailContrast", OloLocalize.Translations._("Detail Strength"), 0f, base.owner);
                    this.DetailContrast = detailContrast;
                    base.Append(detailContrast);
                    Ui.BoolProperty autoContrast = new Ui.BoolProperty("TMAutoContrast", OloLocalize.Translations._("Auto Contrast"), true, base.owner);
                    this.AutoContrast = autoContrast;
                    base.Append(autoContrast);
                    Ui.FloatProperty hdrContrast = new Ui.FloatProperty("TMContrast", OloLocalize.Translations._("HDR Contrast"), 0f, base.owner);
                    this.HdrContrast = hdrContrast;
                    base.Append(hdrContrast);
                    Ui.BoolProperty autoSaturation = new Ui.BoolProperty("TMAutoSaturation", OloLocalize.Translations._("Auto Saturation"), false, base.owner);
                    this.AutoSaturation = autoSaturation;
                    base.Append(autoSaturation);
                    Ui.BoolProperty autoExposure = new Ui.BoolProperty("TMAutoExposure", OloLocalize.Translations._("Auto Exposure"), true, base.owner);
                    this.AutoExposure = autoExposure;
                    base.Append(autoExposure);
                    Ui.FloatProperty hdrExposure = new Ui.FloatProperty("TMExposure", OloLocalize.Translations._("HDR Exposure"), 0f, base.owner);
                    this.HdrExposure = hdrExposure;
                    base.Append(hdrExposure);
                    Ui.FloatProperty hdrFineExposure = new Ui.FloatProperty("TMFineExposure", OloLocalize.Translations._("HDR Fine Exposure"), 0f, base.owner);
                    this.HdrFineExposure = hdrFineExposure;
                    base.Append(hdrFineExposure);
                    Ui.FloatProperty detailSize = new Ui.FloatProperty("TMRadius", OloLocalize.Translations._("Detail Size"), 100f, base.owner);
                    this.DetailSize = detailSize;
                    base.Append(detailSize);
                    Ui.FloatProperty detailThreshold = new Ui.FloatProperty("TMThreshold", OloLocalize.Translations._("Detail Threshold"), 100f, base.owner);
                    this.DetailThreshold = detailThreshold;
                    base.Append(detailThreshold);
                    Ui.FloatProperty edgeSharpen = new Ui.FloatProperty("TMEdgeSharpen", OloLocalize.Translations._("Edge Sharpen"), 100f, base.owner);
                    this.EdgeSharpen = edgeSharpen;
                    base.Append(edgeSharpen);
                    Ui.BoolProperty panoramaMode = new Ui.BoolProperty("TMPanoramaMode", OloLocalize.Translations._("Panorama Mode"), false, base.owner);
                    this.PanoramaMode = panoramaMode;
                    base.Append(panoramaMode);
                    Ui.FloatProperty globalStrength = new Ui.FloatProperty("TMGlobalOperatorStrength", OloLocalize.Translations._("Strength"), 0f, base.owner);
                    this.GlobalOperatorStrength = globalStrength;
                    base.Append(globalStrength);
                    Ui.FloatProperty globalCompression = new Ui.FloatProperty("TMGlobalOperatorCompression", OloLocalize.Translations._("Compression"), 0f, base.owner);
                    this.GlobalOperatorCompression = globalCompression;
                    base.Append(globalCompression);
                    // This overload takes no translated label, unlike the settings above.
                    Ui.FloatProperty coefficientA = new Ui.FloatProperty("TMA", 1f, base.owner);
                    this.ToneMappingCoefficientA = coefficientA;
                    base.Append(coefficientA);
                    Ui.FloatProperty coefficientB = new Ui.FloatProperty("TMB", 1f, base.owner);
                    this.ToneMappingCoefficientB = coefficientB;
                    base.Append(coefficientB);
                    Ui.FloatProperty coefficientC = new Ui.FloatProperty("TMC", 1f, base.owner);
                    this.ToneMappingCoefficientC = coefficientC;
                    base.Append(coefficientC);
                    Ui.FloatProperty coefficientD = new Ui.FloatProperty("TMD", 1f, base.owner);
                    this.ToneMappingCoefficientD = coefficientD;
                    base.Append(coefficientD);
                    Ui.FloatProperty baseExposure = new Ui.FloatProperty("Exposure", OloLocalize.Translations._("Exposure"), 0f, base.owner);
                    this.BaseExposure = baseExposure;
                    base.Append(baseExposure);
                    Ui.FloatProperty brightness = new Ui.FloatProperty("Brightness", OloLocalize.Translations._("Brightness"), 0f, base.owner);
                    this.BrightnessLevel = brightness;
                    base.Append(brightness);
                    Ui.FloatProperty contrast = new Ui.FloatProperty("Contrast", OloLocalize.Translations._("Contrast"), 0f, base.owner);
                    this.ContrastLevel = contrast;
                    base.Append(contrast);
                    // Saturation starts at 100, while brightness, contrast and exposure start at
                    // 0.
                    Ui.FloatProperty saturation = new Ui.FloatProperty("Saturation", OloLocalize.Translations._("Saturation"), 100f, base.owner);
                    this.SaturationLevel = saturation;
                    base.Append(saturation);
                    Ui.BoolProperty rawLinearCurve = new Ui.BoolProperty("UseRawLinearCurve", OloLocalize.Translations._("RAW Linear Curve"), false, base.owner);
                    this.UseRawLinearCurve = rawLinearCurve;
                    base.Append(rawLinearCurve);
                    Ui.BoolProperty naturalMode = new Ui.BoolProperty("NaturalMode", OloLocalize.Translations._("Natural Mode"), false, base.owner);
                    this.NaturalMode = naturalMode;
                    base.Append(naturalMode);
                    // GetWhitePoint fills whiteX and whiteY through ref, and the resulting pair
                    // becomes the white balance default.
                    Color.WhitePoint.GetWhitePoint(ref whiteX, ref whiteY);
                    Color.ColorParameter whiteBalance = new Color.ColorParameter("WhiteBalance", OloLocalize.Translations._("White Balance"), whiteX, whiteY, base.owner);
                    this.WhiteBalance = whiteBalance;
                    base.Append(whiteBalance);
                    Ui.BoolProperty duoToneEnabled = new Ui.BoolProperty("DuoToneEnabled", OloLocalize.Translations._("Duo Tone Enabled"), false, base.owner);
                    this.DuoToneEnabled = duoToneEnabled;
                    base.Append(duoToneEnabled);
                    // The two duo-tone colours share hue 45 and the last value 1. They differ only
                    // in the middle value, 0.06 against 0.8, and the mix starts at 0.
                    Color.HsbColor duoToneFirst = new Color.HsbColor("DuoToneColor1", OloLocalize.Translations._("Duo Tone"), 45f, 0.06f, 1f, base.owner);
                    this.DuoToneFirstColor = duoToneFirst;
                    base.Append(duoToneFirst);
                    Color.HsbColor duoToneSecond = new Color.HsbColor("DuoToneColor2", OloLocalize.Translations._("Duo Tone"), 45f, 0.8f, 1f, base.owner);
                    this.DuoToneSecondColor = duoToneSecond;
                    base.Append(duoToneSecond);
                    Ui.FloatProperty duoToneMix = new Ui.FloatProperty("DuoToneMix", OloLocalize.Translations._("Duo Tone Mix"), 0f, base.owner);
                    this.DuoToneMix = duoToneMix;
                    base.Append(duoToneMix);
                    // The brightness and saturation curves use Normal interpolation and keep their
                    // default points, while the hue curves below use Critical.
                    Color.ControlPointSettings brightnessCurve = new Color.ControlPointSettings("LLCurve", OloLocalize.Translations._("Brightness Curve"), Color.CurveInterpolationMode.Normal, base.owner);
                    this.BrightnessCurve = brightnessCurve;
                    base.Append(brightnessCurve);
                    Color.ControlPointSettings saturationCurve = new Color.ControlPointSettings("SSCurve", OloLocalize.Translations._("Saturation Curve"), Color.CurveInterpolationMode.Normal, base.owner);
                    this.SaturationCurve = saturationCurve;
                    base.Append(saturationCurve);
                    Color.ControlPointSettings hueToHue = new Color.ControlPointSettings("HHCurve", OloLocalize.Translations._("Hue To Hue Curve"), Color.CurveInterpolationMode.Critical, base.owner);
                    this.HueToHueCurve = hueToHue;
                    // Points 0 and 1 are moved to x 0 and x 1, both at y 0.5. Seven more points
                    // are then added, all at y 0.5, so the curve is flat at 0.5 from end to end.
                    // They are added in the order written, with 0.0945 and 0.8932 last.
                    hueToHue.SetPointCore(0, 0f, 0.5f);
                    this.HueToHueCurve.SetPointCore(1, 1f, 0.5f);
                    this.HueToHueCurve.AddPointCore(0.189f, 0.5f);
                    this.HueToHueCurve.AddPointCore(0.2864f, 0.5f);
                    this.HueToHueCurve.AddPointCore(0.5265f, 0.5f);
                    this.HueToHueCurve.AddPointCore(0.689f, 0.5f);
                    this.HueToHueCurve.AddPointCore(0.7864f, 0.5f);
                    this.HueToHueCurve.AddPointCore(0.0945f, 0.5f);
                    this.HueToHueCurve.AddPointCore(0.8932f, 0.5f);
                    // The curve is appended only after all its points are set, so the registered
                    // default already holds the flat shape.
                    base.Append(this.HueToHueCurve);
                    // Same layout as the hue-to-hue curve: ends at x 0 and x 1 and the same seven
                    // added x positions, all at y 0.5.
                    Color.ControlPointSettings hueToSaturation = new Color.ControlPointSettings("HSCurve", OloLocalize.Translations._("Hue To Saturation Curve"), Color.CurveInterpolationMode.Critical, base.owner);
                    this.HueToSaturationCurve = hueToSaturation;
                    hueToSaturation.SetPointCore(0, 0f, 0.5f);
                    this.HueToSaturationCurve.SetPointCore(1, 1f, 0.5f);
                    this.HueToSaturationCurve.AddPointCore(0.189f, 0.5f);
                    this.HueToSaturationCurve.AddPointCore(0.2864f, 0.5f);
                    this.HueToSaturationCurve.AddPointCore(0.5265f, 0.5f);
                    this.HueToSaturationCurve.AddPointCore(0.689f, 0.5f);
                    this.HueToSaturationCurve.AddPointCore(0.7864f, 0.5f);
                    this.HueToSaturationCurve.AddPointCore(0.0945f, 0.5f);
                    this.HueToSaturationCurve.AddPointCore(0.8932f, 0.5f);
                    base.Append(this.HueToSaturationCurve);
                    // Third curve with the identical flat layout at y 0.5 and Critical
                    // interpolation.
                    Color.ControlPointSettings hueToIntensity = new Color.ControlPointSettings("HLCurve", OloLocalize.Translations._("Hue To Intensity Curve"), Color.CurveInterpolationMode.Critical, base.owner);
                    this.HueToIntensityCurve = hueToIntensity;
                    hueToIntensity.SetPointCore(0, 0f, 0.5f);
                    this.HueToIntensityCurve.SetPointCore(1, 1f, 0.5f);
                    this.HueToIntensityCurve.AddPointCore(0.189f, 0.5f);
                    this.HueToIntensityCurve.AddPointCore(0.2864f, 0.5f);
                    this.HueToIntensityCurve.AddPointCore(0.5265f, 0.5f);
                    this.HueToIntensityCurve.AddPointCore(0.689f, 0.5f);
                    this.HueToIntensityCurve.AddPointCore(0.7864f, 0.5f);
                    this.HueToIntensityCurve.AddPointCore(0.0945f, 0.5f);
                    this.HueToIntensityCurve.AddPointCore(0.8932f, 0.5f);
                    base.Append(this.HueToIntensityCurve);
                    // Each slot is cleared before its pass is built, so if the ToneMappingPass
                    // constructor throws, the failing slot holds null rather than an older object.
                    int index = 0;
                    while (index < this.levels.Length)
                    {
                        this.levels[index] = null;
                        try
                        {
                            this.levels[index] = new ToneMappingPass(this.project, index);
                        }
                        catch (Exception ex)
                        {
                            // On failure, only slots below index hold passes built here. They are
                            // disposed from highest to lowest index and cleared, then the
                            // exception is rethrown. Example: if level 2 fails, levels 1 and 0 are
                            // disposed in that order.
                            for (int remaining = index - 1; remaining >= 0; remaining--)
                            {
                                IDisposable disposable = this.levels[remaining] as IDisposable;
                                if (disposable != null)
                                {
                                    disposable.Dispose();
                                }
                                this.levels[remaining] = null;
                            }
                            throw ex;
                        }
                        index++;
                    }
                    // Reached only when every level was built without an exception.
                    constructed = true;
                }
                finally
                {
                    // This calls the base class version directly, so ReleaseResources in this
                    // class does not run here. The exception from the try then continues to the
                    // caller.
                    if (!constructed)
                    {
                        base.Dispose(true);
                    }
                }
            }
        }

        /// <summary>
        /// Called from Dispose(true). Each object it disposes is set to null at once, so a second
        /// call finds nothing left and does nothing.
        /// </summary>
        private void ReleaseResources()
        {
            // A null levels array is skipped. Non-null slots that do not implement IDisposable are
            // still cleared.
            if (this.levels != null)
            {
                checked
                {
                    for (int i = 0; i < this.levels.Length; i++)
                    {
                        object level = this.levels[i];
                        if (level != null)
                        {
                            IDisposable disposable = level as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                            this.levels[i] = null;
                        }
                    }
                }
            }
            // The five curves are disposed in declaration order: brightness, saturation, hue to
            // hue, hue to saturation, hue to intensity. A null curve is skipped.
            Color.ControlPointSettings brightnessCurve = this.BrightnessCurve;
            if (brightnessCurve != null)
            {
                ((IDisposable)brightnessCurve).Dispose();
                this.BrightnessCurve = null;
            }
            Color.ControlPointSettings saturationCurve = this.SaturationCurve;
            if (saturationCurve != null)
            {
                ((IDisposable)saturationCurve).Dispose();
                this.SaturationCurve = null;
            }
            Color.ControlPointSettings hueToHue = this.HueToHueCurve;
            if (hueToHue != null)
            {
                ((IDisposable)hueToHue).Dispose();
                this.HueToHueCurve = null;
            }
            Color.ControlPointSettings hueToSaturation = this.HueToSaturationCurve;
            if (hueToSaturation != null)
            {
                ((IDisposable)hueToSaturation).Dispose();
                this.HueToSaturationCurve = null;
            }
            Color.ControlPointSettings hueToIntensity = this.HueToIntensityCurve;
            // The early return on null has the same effect as the guarded blocks above, since this
            // is the last step.
            if (hueToIntensity == null)
            {
                return;
            }
            ((IDisposable)hueToIntensity).Dispose();
            this.HueToIntensityCurve = null;
        }

        /// <summary>
        /// Level 0 is turned before the levels are re-initialized. The project's orientation
        /// then turns 90 degrees clockwise.
        /// </summary>
        public override void RotateClockwise()
        {
            checked
            {
                // Only level 0 is rotated here, unlike the flips, which change levels 0 and 1.
                this.levels[0].RotateClockwise();
                // Listeners are notified after the pixel change and before the project's
                // orientation is updated.
                this.RaiseChanged();
                // The current orientation is cast to int, mapped to its value after a clockwise
                // turn, and cast back to ExifOrientation before it is stored.
                int value = Color.OrientationMapper.AfterRotateClockwise((int)this.project.GetOrientation());
                this.project.SetOrientation((Color.ExifOrientation)value);
            }
        }

        /// <summary>
        /// Turns level 0, re-initializes the levels and turns the project's orientation 90
        /// degrees counter-clockwise.
        /// </summary>
        public override void RotateCounterClockwise()
        {
            checked
            {
                // Same sequence as RotateClockwise: level 0 turns, a change is raised, then the
                // orientation is mapped through AfterRotateCounterClockwise.
                this.levels[0].RotateCounterClockwise();
                this.RaiseChanged();
                int value = Color.OrientationMapper.AfterRotateCounterClockwise((int)this.project.GetOrientation());
                this.project.SetOrientation((Color.ExifOrientation)value);
            }
        }

        /// <summary>
        /// Mirrors levels 0 and 1, so at least two levels must exist or this throws
        /// IndexOutOfRangeException. The project's orientation is then mirrored left-right.
        /// </summary>
        public override void FlipHorizontal()
        {
            checked
            {
                // Both levels are mirrored before RaiseChanged, so listeners are notified only
                // after both have changed.
                this.levels[0].FlipHorizontal();
                this.levels[1].FlipHorizontal();
                this.RaiseChanged();
                // The orientation goes through the same int cast and mapping as in the rotations.
                int value = Color.OrientationMapper.AfterFlipHorizontal((int)this.project.GetOrientation());
                this.project.SetOrientation((Color.ExifOrientation)value);
            }
        }

        /// <summary>
        /// Mirrors levels 0 and 1, which also needs at least two levels, and then mirrors the
        /// project's orientation top-bottom.
        /// </summary>
        public override void FlipVertical()
        {
            checked
            {
                // Both levels are mirrored before the notice, as in FlipHorizontal.
                this.levels[0].FlipVertical();
                this.levels[1].FlipVertical();
                this.RaiseChanged();
                int value = Color.OrientationMapper.AfterFlipVertical((int)this.project.GetOrientation());
                this.project.SetOrientation((Color.ExifOrientation)value);
            }
        }

        /// <summary>
        /// Adds no behaviour, since levelIndex goes straight to the base implementation.
        /// </summary>
        public override Color.Bitmap8 GetRenderedImage(int levelIndex)
        {
            return base.GetRenderedImage(levelIndex);
        }

        /// <summary>
        /// Returns the export output of level 0, the top pass. It throws while that level's state
        /// is Value2, meaning the renderer is not ready.
        /// </summary>
        public Color.HdrImage GetRenderOutput()
        {
            checked
            {
                // After ReleaseResources has cleared the slots, level is null and reading its
                // state throws NullReferenceException.
                PyramidLevel level = this.levels[0];
                if (level.state == LevelState.Value2)
                {
                    throw new Ui.InvalidOperationError(OloLocalize.Translations.InternalError, "Invalid operation, the renderer is not ready to render.", 277, "XXXOLOFQAbIwIcRIBXCJsFZiOLOXXX", "Wed Oct 23 15:23:54 2019", "XXXOLOKBqJwtERcqfCEMubxuHwUSQqkQNdEIaINdLylUoZsuJkjXIrxvCflHGdKKLAdAveTDFanGcSvBslYLiBKJMuzvVNplHhOLOXXX");
                }
                // The cast holds because the constructor fills every slot, including 0, with a
                // ToneMappingPass.
                return ((ToneMappingPass)level).GetOutput();
            }
        }

        /// <summary>
        /// Here the picked chromaticity is written to the white balance point. The value goes
        /// through the property, so the history manager records it.
        /// </summary>
        public override void SetWhiteBalancePoint(float x, float y)
        {
            // x and y are passed on unchanged, with no range check made here.
            this.WhiteBalance.SetValue(x, y);
        }

        protected override void Dispose(bool disposing)
        {
            // disposing is true on an explicit Dispose. The passes and curves are released, and
            // the finally block makes the base cleanup run even if one of their Dispose calls
            // throws.
            if (disposing)
            {
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // When disposing is false, only the base cleanup runs and the managed passes and
                // curves are left untouched.
                base.Dispose(false);
            }
        }
    }
}
