namespace App.Presets
{
    using App.Ui;
    using OloLocalize;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Collapsible "Presets" panel of the Edit room: the preset list with its filter, and the button
    /// that saves the current settings as a new preset.
    /// </summary>
    internal class cProjectPresetPanel : UserControl
    {
        public cProjectPresetControl fPresetControl;
        public cToolPanel fToolPanel;
        public ActionButton Add_Button;

        public cProjectPresetPanel()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                this.fToolPanel.SetTitle(Translations.@_("Presets"));
                this.Add_Button.Text = Translations.@_("Add Preset");
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void InitializeComponent()
        {
            this.fToolPanel = new cToolPanel();
            this.fPresetControl = new cProjectPresetControl();
            this.Add_Button = new ActionButton();
            this.fToolPanel.GetContent().SuspendLayout();
            this.fToolPanel.SuspendLayout();
            base.SuspendLayout();
            this.fToolPanel.Dock = DockStyle.Fill;
            this.fToolPanel.SetCollapsed(false);
            this.fToolPanel.GetContent().SetBottomPadding(0x10);
            this.fToolPanel.GetContent().Controls.Add(this.fPresetControl);
            this.fToolPanel.GetContent().Controls.Add(this.Add_Button);
            this.fToolPanel.GetContent().Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.fToolPanel.GetContent().SetLeftPadding(0x10);
            this.fToolPanel.GetContent().Margin = new Padding(0);
            this.fToolPanel.GetContent().Name = "fPanel1";
            this.fToolPanel.GetContent().SetRightPadding(0x10);
            this.fToolPanel.GetContent().TabIndex = 1;
            this.fToolPanel.GetContent().SetTopPadding(0x10);
            this.fToolPanel.SetShowImage(false);
            this.fToolPanel.SetExpandedImage(null);
            this.fToolPanel.SetCollapsedImage(null);
            this.fToolPanel.Location = new Point(0, 0);
            this.fToolPanel.Margin = new Padding(0);
            this.fToolPanel.Name = "fToolPanel";
            this.fToolPanel.SetExpandedSize(new Size(200, 200));
            this.fToolPanel.TabIndex = 0;
            this.fPresetControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.fPresetControl.Location = new Point(0, 0);
            this.fPresetControl.Name = "cProjectPresetControl_0";
            this.fPresetControl.Size = new Size(200, 0x7a);
            this.fPresetControl.TabIndex = 0;
            this.Add_Button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.Add_Button.AutoSize = true;
            this.Add_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Add_Button.Location = new Point(3, 0x7e);
            this.Add_Button.Name = "Add_Button";
            this.Add_Button.Size = new Size(0x51, 0x19);
            this.Add_Button.TabIndex = 1;
            this.Add_Button.Text = "Add Preset";
            this.Add_Button.UseVisualStyleBackColor = true;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(0x35, 0x35, 0x35);
            this.Controls.Add(this.fToolPanel);
            this.Name = "cProjectPresetPanel";
            this.Size = new Size(200, 200);
            this.fToolPanel.GetContent().ResumeLayout(false);
            this.fToolPanel.GetContent().PerformLayout();
            this.fToolPanel.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>Rebuilds the list, e.g. after a preset was saved.</summary>
        public void RefreshPresets()
        {
            this.fPresetControl.RefreshPresetList();
        }
    }
}
