using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Color
{
    /// <summary>
    /// This control is used to choose the cameras whitebalance visually.
    /// </summary>
  internal class cWhiteBalanceChooser : Control8
  {
# region Construction
    private cWhiteBalanceControl whiteBalanceControl;

    public cWhiteBalanceChooser()
    {
    }

    /// <summary>
    /// The host takes the hosted control's natural size before Dock Fill is set, so the fill keeps
    /// that size instead of collapsing it.
    /// </summary>
    protected override System.Windows.Forms.Control CreateContent()
    {
      whiteBalanceControl = new cWhiteBalanceControl();
      this.AutoSize = false;
      this.Size = whiteBalanceControl.Size;
      whiteBalanceControl.Dock = System.Windows.Forms.DockStyle.Fill;
      whiteBalanceControl.Location = new Point(0, 0);
      whiteBalanceControl.Margin = new Padding(0);
      whiteBalanceControl.Name = "fWhiteBalanceControl";
      whiteBalanceControl.Text = "WhiteBalanceControl";
      whiteBalanceControl.TabIndex = 0;
      whiteBalanceControl.method_14(this.OnWhiteBalanceChanged);
      whiteBalanceControl.method_11(this.OnWhiteBalanceApplied);
      return whiteBalanceControl;
    }
    protected override System.Windows.Forms.Control GetTargetControl()
    {
      return whiteBalanceControl;
    }
#endregion
# region PublicProperties
    /// <summary>
    /// This has no null check on the bound settings, unlike RefreshSettings, so a null argument can
    /// throw here if the base passes it through.
    /// </summary>
    public override void BindSettings(ColorParameter settings)
    {
      base.BindSettings(settings);
      ColorParameter whiteBalanceClass = class19_0;
      whiteBalanceControl.method_9(whiteBalanceClass.GetWhiteX(), 
        whiteBalanceClass.GetWhiteY(), whiteBalanceClass.GetTemperature(), whiteBalanceClass.GetTint());

    }
    protected override void RefreshSettings(EventArgs e)
    {
      ColorParameter whiteBalanceClass = class19_0;
      if (whiteBalanceClass != null)
      {
        whiteBalanceControl.method_9(whiteBalanceClass.GetWhiteX(), 
          whiteBalanceClass.GetWhiteY(), whiteBalanceClass.GetTemperature(), whiteBalanceClass.GetTint());
      }
    }
#endregion
# region Implementation
    /// <summary>
    /// Changes made in the control are pushed through method_16, and an applied result is pushed
    /// through SetValue. Both calls do nothing while no settings are bound.
    /// </summary>
    private void OnWhiteBalanceChanged(object sender, EventArgs e)
    {
      ColorParameter whiteBalanceClass = class19_0;
      if (whiteBalanceClass != null)
      {
        cWhiteBalanceControl cWB = whiteBalanceControl;
        whiteBalanceClass.method_16(cWB.method_7(), cWB.method_8());
      }
    }

    private void OnWhiteBalanceApplied(object sender, EventArgs e)
    {
      ColorParameter whiteBalanceClass = class19_0;
      if (whiteBalanceClass != null)
      {
        cWhiteBalanceControl cWB = whiteBalanceControl;
        whiteBalanceClass.SetValue(cWB.method_7(), cWB.method_8());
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
