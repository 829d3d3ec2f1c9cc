/*
 * Builds the image toolbar: a themed tool strip with zoom, rotate, flip and white-balance picker
 * buttons, plus several hidden plain buttons exposed as public fields. Each strip button's Click
 * or CheckedChanged event is forwarded to subscribers registered through the matching Add method,
 * with this control as sender. Checking the white-balance picker disables the zoom, rotate and
 * flip buttons until it is unchecked. The constructor lays out the controls, then replaces the
 * item texts with translations, then applies the theme's menu color to the strip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using OloLocalize;
using App.Ui;
using System.ComponentModel;

namespace App.Presets
{
  internal class cImageToolBarControl : System.Windows.Forms.UserControl
  {
    private IContainer components;

    protected override void Dispose(bool disposing)
    {
      if ((disposing) && ((components != null)))
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
    this.Info_Button = new System.Windows.Forms.Button();
    this.Crash_button = new System.Windows.Forms.Button();
    this.Bench_button = new System.Windows.Forms.Button();
    this.Image_OloToolStrip = new AboutDialogs.CustomRendererToolStrip();
    this.Zoom_ToolStripButton = new System.Windows.Forms.ToolStripButton();
    this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
    this.Rotate270_ToolStripButton = new System.Windows.Forms.ToolStripButton();
    this.Rotate90_ToolStripButton = new System.Windows.Forms.ToolStripButton();
    this.FlipX_ToolStripButton = new System.Windows.Forms.ToolStripButton();
    this.FlipY_ToolStripButton = new System.Windows.Forms.ToolStripButton();
    this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
    this.WBPicker_ToolStripButton = new System.Windows.Forms.ToolStripButton();
    this.MemTracker_Button = new System.Windows.Forms.Button();
    this.GCCollect_Button = new System.Windows.Forms.Button();
    this.Image_OloToolStrip.SuspendLayout();
    this.SuspendLayout();
    // 
    // Info_Button
    // 
    this.Info_Button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
    this.Info_Button.Location = new System.Drawing.Point(500, 6);
    this.Info_Button.Name = "Info_Button";
    this.Info_Button.Size = new System.Drawing.Size(48, 23);
    this.Info_Button.TabIndex = 8;
    this.Info_Button.Text = "Info";
    this.Info_Button.UseVisualStyleBackColor = true;
    this.Info_Button.Visible = false;
    // 
    // Crash_button
    // 
    this.Crash_button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
    this.Crash_button.Location = new System.Drawing.Point(449, 6);
    this.Crash_button.Name = "Crash_button";
    this.Crash_button.Size = new System.Drawing.Size(45, 23);
    this.Crash_button.TabIndex = 7;
    this.Crash_button.Text = "Crash!";
    this.Crash_button.UseVisualStyleBackColor = true;
    this.Crash_button.Visible = false;
    // 
    // Bench_button
    // 
    this.Bench_button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
    this.Bench_button.Location = new System.Drawing.Point(554, 6);
    this.Bench_button.Name = "Bench_button";
    this.Bench_button.Size = new System.Drawing.Size(49, 23);
    this.Bench_button.TabIndex = 6;
    this.Bench_button.Text = "Bench";
    this.Bench_button.UseVisualStyleBackColor = true;
    this.Bench_button.Visible = false;
    // 
    // Image_OloToolStrip
    // 
    this.Image_OloToolStrip.Anchor = System.Windows.Forms.AnchorStyles.Top;
    this.Image_OloToolStrip.Dock = System.Windows.Forms.DockStyle.None;
    this.Image_OloToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
    this.Image_OloToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Zoom_ToolStripButton,
            this.toolStripSeparator1,
            this.Rotate270_ToolStripButton,
            this.Rotate90_ToolStripButton,
            this.FlipX_ToolStripButton,
            this.FlipY_ToolStripButton,
            this.toolStripSeparator2,
            this.WBPicker_ToolStripButton});
    this.Image_OloToolStrip.Location = new System.Drawing.Point(218, 6);
    this.Image_OloToolStrip.Name = "Image_OloToolStrip";
    this.Image_OloToolStrip.Size = new System.Drawing.Size(212, 28);
    this.Image_OloToolStrip.TabIndex = 0;
    this.Image_OloToolStrip.Text = "cOloToolStrip1";
    // 
    // Zoom_ToolStripButton
    // 
    this.Zoom_ToolStripButton.CheckOnClick = true;
    this.Zoom_ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
    this.Zoom_ToolStripButton.Image = ImageAssets.ImageResources.GetIconZoomImage();
    this.Zoom_ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
    this.Zoom_ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
    this.Zoom_ToolStripButton.Name = "Zoom_ToolStripButton";
    this.Zoom_ToolStripButton.Size = new System.Drawing.Size(25, 25);
    this.Zoom_ToolStripButton.Text = "Toggle preview zoom";
    this.Zoom_ToolStripButton.CheckedChanged += new System.EventHandler(this.Zoom_ToolStripButton_CheckedChanged);
    // 
    // toolStripSeparator1
    // 
    this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.toolStripSeparator1.Name = "toolStripSeparator1";
    this.toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
    // 
    // Rotate270_ToolStripButton
    // 
    this.Rotate270_ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
    this.Rotate270_ToolStripButton.Image = ImageAssets.ImageResources.GetIconRot270Image();
    this.Rotate270_ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
    this.Rotate270_ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
    this.Rotate270_ToolStripButton.Name = "Rotate270_ToolStripButton";
    this.Rotate270_ToolStripButton.Size = new System.Drawing.Size(25, 25);
    this.Rotate270_ToolStripButton.Text = "Rotate to the left";
    this.Rotate270_ToolStripButton.Click += new System.EventHandler(this.Rotate270_ToolStripButton_Click);
    // 
    // Rotate90_ToolStripButton
    // 
    this.Rotate90_ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
    this.Rotate90_ToolStripButton.Image = ImageAssets.ImageResources.GetIconRot90Image();
    this.Rotate90_ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
    this.Rotate90_ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
    this.Rotate90_ToolStripButton.Name = "Rotate90_ToolStripButton";
    this.Rotate90_ToolStripButton.Size = new System.Drawing.Size(25, 25);
    this.Rotate90_ToolStripButton.Text = "Rotate to the right";
    this.Rotate90_ToolStripButton.Click += new System.EventHandler(this.Rotate90_ToolStripButton_Click);
    // 
    // FlipX_ToolStripButton
    // 
    this.FlipX_ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
    this.FlipX_ToolStripButton.Image = ImageAssets.ImageResources.GetIconFlipXImage();
    this.FlipX_ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
    this.FlipX_ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
    this.FlipX_ToolStripButton.Name = "FlipX_ToolStripButton";
    this.FlipX_ToolStripButton.Size = new System.Drawing.Size(25, 25);
    this.FlipX_ToolStripButton.Text = "Flip Horizontal";
    this.FlipX_ToolStripButton.Click += new System.EventHandler(this.FlipX_ToolStripButton_Click);
    // 
    // FlipY_ToolStripButton
    // 
    this.FlipY_ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
    this.FlipY_ToolStripButton.Image = ImageAssets.ImageResources.GetIconFlipYImage();
    this.FlipY_ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
    this.FlipY_ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
    this.FlipY_ToolStripButton.Name = "FlipY_ToolStripButton";
    this.FlipY_ToolStripButton.Size = new System.Drawing.Size(25, 25);
    this.FlipY_ToolStripButton.Text = "Flip Vertical";
    this.FlipY_ToolStripButton.Click += new System.EventHandler(this.FlipY_ToolStripButton_Click);
    // 
    // toolStripSeparator2
    // 
    this.toolStripSeparator2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
    this.toolStripSeparator2.Name = "toolStripSeparator2";
    this.toolStripSeparator2.Size = new System.Drawing.Size(6, 28);
    // 
    // WBPicker_ToolStripButton
    // 
    this.WBPicker_ToolStripButton.CheckOnClick = true;
    this.WBPicker_ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
    this.WBPicker_ToolStripButton.Image = ImageAssets.ImageResources.GetIconWhiteBalancePeekImage();
    this.WBPicker_ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
    this.WBPicker_ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
    this.WBPicker_ToolStripButton.Name = "WBPicker_ToolStripButton";
    this.WBPicker_ToolStripButton.Size = new System.Drawing.Size(25, 25);
    this.WBPicker_ToolStripButton.Text = "Set White Balance";
    this.WBPicker_ToolStripButton.CheckedChanged += new System.EventHandler(this.WBPicker_ToolStripButton_CheckedChanged);
    // 
    // MemTracker_Button
    // 
    this.MemTracker_Button.Location = new System.Drawing.Point(75, 6);
    this.MemTracker_Button.Name = "MemTracker_Button";
    this.MemTracker_Button.Size = new System.Drawing.Size(69, 23);
    this.MemTracker_Button.TabIndex = 9;
    this.MemTracker_Button.Text = "Mem Track";
    this.MemTracker_Button.UseVisualStyleBackColor = true;
    this.MemTracker_Button.Visible = false;
    // 
    // GCCollect_Button
    // 
    this.GCCollect_Button.Location = new System.Drawing.Point(3, 6);
    this.GCCollect_Button.Name = "GCCollect_Button";
    this.GCCollect_Button.Size = new System.Drawing.Size(66, 23);
    this.GCCollect_Button.TabIndex = 10;
    this.GCCollect_Button.Text = "GC Collect";
    this.GCCollect_Button.UseVisualStyleBackColor = true;
    this.GCCollect_Button.Visible = false;
    // 
    // cImageToolBarControl
    // 
    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.Controls.Add(this.Image_OloToolStrip);
    this.Controls.Add(this.GCCollect_Button);
    this.Controls.Add(this.MemTracker_Button);
    this.Controls.Add(this.Info_Button);
    this.Controls.Add(this.Crash_button);
    this.Controls.Add(this.Bench_button);
    this.Name = "cImageToolBarControl";
    this.Size = new System.Drawing.Size(615, 38);
    this.Image_OloToolStrip.ResumeLayout(false);
    this.Image_OloToolStrip.PerformLayout();
    this.ResumeLayout(false);
    this.PerformLayout();

    }

    private AboutDialogs.CustomRendererToolStrip Image_OloToolStrip;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton Rotate270_ToolStripButton;
    private System.Windows.Forms.ToolStripButton Rotate90_ToolStripButton;
    private System.Windows.Forms.ToolStripButton FlipX_ToolStripButton;
    private System.Windows.Forms.ToolStripButton FlipY_ToolStripButton;
    public System.Windows.Forms.Button Info_Button;
    public System.Windows.Forms.Button Crash_button;
    public System.Windows.Forms.Button Bench_button;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripButton WBPicker_ToolStripButton;
    public System.Windows.Forms.Button MemTracker_Button;
    public System.Windows.Forms.Button GCCollect_Button;
    public System.Windows.Forms.ToolStripButton Zoom_ToolStripButton;

    /// <summary>
    /// Subscriber lists for the forwarded events; each starts null and grows through
    /// Delegate.Combine in its Add method.
    /// </summary>
    private EventHandler rotate270Clicked;
    private EventHandler rotate90Clicked;
    private EventHandler flipXClicked;
    private EventHandler flipYClicked;
    private EventHandler zoomCheckedChanged;
    private EventHandler whiteBalancePickerCheckedChanged;

    public cImageToolBarControl()
    {      
      InitializeComponent();
      // Localize must follow InitializeComponent because it writes Text on controls that
      // InitializeComponent creates.
      Localize();
      Image_OloToolStrip.BackColor = ThemeColors.MenuBackColor;
    }

    /// <summary>
    /// Synchronized locks on this instance, so concurrent Add calls cannot lose a handler while the
    /// read-combine-write runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddRotate270Clicked(EventHandler value)
    {
      rotate270Clicked = (EventHandler)System.Delegate.Combine(rotate270Clicked, value);
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddRotate90Clicked(EventHandler value)
    {
      rotate90Clicked = (EventHandler)System.Delegate.Combine(rotate90Clicked, value);
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddFlipXClicked(EventHandler value)
    {
      flipXClicked = (EventHandler)System.Delegate.Combine(flipXClicked, value);
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddFlipYClicked(EventHandler value)
    {
      flipYClicked = (EventHandler)System.Delegate.Combine(flipYClicked, value);
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddZoomCheckedChanged(EventHandler value)
    {
      zoomCheckedChanged = (EventHandler)System.Delegate.Combine(zoomCheckedChanged, value);
    }
    public bool GetZoomChecked()
    {
      return Zoom_ToolStripButton.Checked;
    }
    /// <summary>
    /// Setting Checked to a different value raises CheckedChanged, so subscribers of
    /// AddZoomCheckedChanged are notified just as they are for a click; setting the current value
    /// raises nothing.
    /// </summary>
    public void SetZoomChecked(bool value)
    {
      Zoom_ToolStripButton.Checked = value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddWhiteBalancePickerCheckedChanged(EventHandler value)
    {
      whiteBalancePickerCheckedChanged = (EventHandler)System.Delegate.Combine(whiteBalancePickerCheckedChanged, value);
    }
    public bool GetWhiteBalancePickerChecked()
    {
      return WBPicker_ToolStripButton.Checked;
    }
    /// <summary>
    /// Changing the state this way also runs UpdateButtonStates and notifies picker subscribers
    /// through the CheckedChanged handler.
    /// </summary>
    public void SetWhiteBalancePickerChecked(bool value)
    {
      WBPicker_ToolStripButton.Checked = value;
    }
        
    /// <summary>
    /// A fresh EventArgs is passed, and this control, not the ToolStripButton, is the sender.
    /// </summary>
    private void Zoom_ToolStripButton_CheckedChanged(object sender, System.EventArgs e)
    {
      if (zoomCheckedChanged != null)
      {
        zoomCheckedChanged(this, new System.EventArgs());
      }
    }
    private void Rotate270_ToolStripButton_Click(object sender, System.EventArgs e)
    {
      if (rotate270Clicked != null)
      {
        rotate270Clicked(this, new System.EventArgs());
      }
    }

    private void Rotate90_ToolStripButton_Click(object sender, System.EventArgs e)
    {
      if (rotate90Clicked != null)
      {
        rotate90Clicked(this, new System.EventArgs());
      }
    }

    private void FlipX_ToolStripButton_Click(object sender, System.EventArgs e)
    {
      if (flipXClicked != null)
      {
        flipXClicked(this, new System.EventArgs());
      }
    }

    private void FlipY_ToolStripButton_Click(object sender, System.EventArgs e)
    {
      if (flipYClicked != null)
      {
        flipYClicked(this, new System.EventArgs());
      }
    }

    private void WBPicker_ToolStripButton_CheckedChanged(object sender, System.EventArgs e)
    {
      // Button states are updated before subscribers run, so handlers already see the zoom, rotate
      // and flip buttons enabled or disabled to match the picker.
      UpdateButtonStates();
      if (whiteBalancePickerCheckedChanged != null)
      {
        whiteBalancePickerCheckedChanged(this, new System.EventArgs());
      }
    }

    /// <summary>
    /// The picker itself is never disabled here; for example, checking it sets Enabled to false on
    /// the five other buttons, and unchecking it sets them back to true.
    /// </summary>
    private void UpdateButtonStates()
    {
      bool enabled = !WBPicker_ToolStripButton.Checked;
      Zoom_ToolStripButton.Enabled = enabled;
      Rotate90_ToolStripButton.Enabled = enabled;
      Rotate270_ToolStripButton.Enabled = enabled;
      FlipX_ToolStripButton.Enabled = enabled;
      FlipY_ToolStripButton.Enabled = enabled;
    }

    /// <summary>
    /// Only the strip buttons and Info_Button get translated texts; Crash, Bench, Mem Track and GC
    /// Collect keep their designer texts.
    /// </summary>
    private void Localize()
    {

      // 
      // Info_Button
      // 
      this.Info_Button.Text = OloLocalize.Translations.@_("Info");

      // 
      // Zoom_ToolStripButton
      // 
      this.Zoom_ToolStripButton.Text = OloLocalize.Translations.@_("Toggle preview zoom");
      // 
      // Rotate270_ToolStripButton
      // 
      this.Rotate270_ToolStripButton.Text = OloLocalize.Translations.@_("Rotate to the left");
      // 
      // Rotate90_ToolStripButton
      // 
      this.Rotate90_ToolStripButton.Text = OloLocalize.Translations.@_("Rotate to the right");
      // 
      // FlipX_ToolStripButton
      // 
      this.FlipX_ToolStripButton.Text = OloLocalize.Translations.@_("Flip Horizontal");
      // 
      // FlipY_ToolStripButton
      // 
      this.FlipY_ToolStripButton.Text = OloLocalize.Translations.@_("Flip Vertical");
      // 
      // WBPicker_ToolStripButton
      // 
      this.WBPicker_ToolStripButton.Text = OloLocalize.Translations.@_("Set White Balance");
    }
  }
}
