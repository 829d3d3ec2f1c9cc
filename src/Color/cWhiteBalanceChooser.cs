/*
 * Hosts a white-balance control inside a color-parameter panel and keeps it in step with the bound
 * ColorParameter. CreateContent builds the inner control, sizes the host to it and subscribes to
 * its change and apply notifications. BindSettings and RefreshSettings copy white point,
 * temperature and tint from source into the control, and the two handlers send only the white
 * point's X and Y back. CreateContent must run before BindSettings, since the binding writes
 * straight into the control without a null check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Color
{
    /// <summary>
    /// This control is used to choose the cameras whitebalance visually.
    /// </summary>
  internal class cWhiteBalanceChooser : ColorParameterControlBase
  {
# region Construction
    /// <summary>
    /// Created by CreateContent; the same instance serves as the content, the target control and
    /// the value returned by ExposeWhiteBalanceControl.
    /// </summary>
    private cWhiteBalanceControl whiteBalanceControl;

    public cWhiteBalanceChooser()
    {
    }

    protected override System.Windows.Forms.Control CreateContent()
    {
      whiteBalanceControl = new cWhiteBalanceControl();
      // AutoSize is turned off before the inner control's size is copied, so the host keeps that
      // fixed size and the Fill dock makes the inner control cover it.
      this.AutoSize = false;
      this.Size = whiteBalanceControl.Size;
      whiteBalanceControl.Dock = System.Windows.Forms.DockStyle.Fill;
      whiteBalanceControl.Location = new Point(0, 0);
      whiteBalanceControl.Margin = new Padding(0);
      whiteBalanceControl.Name = "fWhiteBalanceControl";
      whiteBalanceControl.Text = "WhiteBalanceControl";
      whiteBalanceControl.TabIndex = 0;
      whiteBalanceControl.AddValueChanged(this.OnWhiteBalanceChanged);
      whiteBalanceControl.AddValueApplied(this.OnWhiteBalanceApplied);
      return whiteBalanceControl;
    }
    protected override System.Windows.Forms.Control GetTargetControl()
    {
      return whiteBalanceControl;
    }
#endregion
# region PublicProperties
    public override void BindSettings(ColorParameter settings)
    {
      base.BindSettings(settings);
      ColorParameter whiteBalance = source;
      whiteBalanceControl.SetValues(whiteBalance.GetWhiteX(), 
        whiteBalance.GetWhiteY(), whiteBalance.GetTemperature(), whiteBalance.GetTint());

    }
    protected override void RefreshSettings(EventArgs e)
    {
      ColorParameter whiteBalance = source;
      if (whiteBalance != null)
      {
        whiteBalanceControl.SetValues(whiteBalance.GetWhiteX(), 
          whiteBalance.GetWhiteY(), whiteBalance.GetTemperature(), whiteBalance.GetTint());
      }
    }
#endregion
# region Implementation
    /// <summary>
    /// Changes made in the control are pushed through SetWhitePoint, and an applied result is pushed
    /// through SetValue. Both calls do nothing while no settings are bound.
    /// </summary>
    private void OnWhiteBalanceChanged(object sender, EventArgs e)
    {
      ColorParameter whiteBalance = source;
      if (whiteBalance != null)
      {
        cWhiteBalanceControl cWB = whiteBalanceControl;
        // Only X and Y are sent; the temperature and tint shown in the control are not written
        // back here.
        whiteBalance.SetWhitePoint(cWB.GetWhiteX(), cWB.GetWhiteY());
      }
    }

    private void OnWhiteBalanceApplied(object sender, EventArgs e)
    {
      ColorParameter whiteBalance = source;
      if (whiteBalance != null)
      {
        cWhiteBalanceControl cWB = whiteBalanceControl;
        whiteBalance.SetValue(cWB.GetWhiteX(), cWB.GetWhiteY());
      }
    }
#endregion
    /// <summary>
    /// Returns null until CreateContent has run.
    /// </summary>
    public cWhiteBalanceControl ExposeWhiteBalanceControl()
    {
      return whiteBalanceControl;
    }
  }
}
