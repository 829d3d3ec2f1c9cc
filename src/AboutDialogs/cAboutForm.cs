using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ImageAssets;

namespace AboutDialogs
{
internal class cAboutForm : Form
{
	private IContainer components;

	private Panel panel1;

	private Panel LogoPanel;

	private Panel panel3;

	private Button Ok_Button;

	private Panel panel4;

	private Label Copyright_Label;

	public Label label4;

	public Label label3;

	public Label VersionLabel;

	public cAboutForm(string title, string version, bool isStandardEdition)
	{
		InitializeComponent();
		Text = title;
		LogoPanel.BackgroundImage = (isStandardEdition ? ImageResources.GetAboutEclipseHdrImage() : ImageResources.GetAboutEclipseHdrProImage());
		VersionLabel.Text = version;
		Ok_Button.Text = OloLocalize.Translations._p("Dialog button", "OK");
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.Append(OloLocalize.Translations._("Copyright (C) Telranix Software 2019. All rights reserved."));
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("Telranix, SolneVo, Eclipse HDR and Eclipse HDR PRO are either registered trademarks or trademarks of Telranix Software SA. All other trademarks belong to their respective owners."));
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("Acknowledgments:"));
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("This software is based on Bravador PhotoEngine"));
		stringBuilder.Append(", Copyright (c) 2006-2019 Bravador SAS.");
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("This software is based in part on LibTIFF library"));
		stringBuilder.Append(", Copyright (c) 1988-1997 Sam Leffler, Copyright (c) 1991-1997 Silicon Graphics, Inc.");
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("This software is based in part on zlib library"));
		stringBuilder.Append(", (C) 1995-2004 Jean-loup Gailly and Mark Adler.");
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("This software is based in part on the work of the Independent JPEG Group."));
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("This software is based in part on Little CMS"));
		stringBuilder.Append(", Copyright (c) 1998-2007 Marti Maria Saguer.");
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("This software is based in part on LibRaw, subject to CDDL 1.0 license."));
		stringBuilder.Append(" Copyright (C) 2008-2019 LibRaw LLC (http://www.libraw.org, info@libraw.org).");
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("This software is based in part on NGettext"));
		stringBuilder.Append(", Copyright (c) 2012 Vitaly Zilnik.");
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.Append(OloLocalize.Translations._("This software is based in part on Open Sans Condensed, designed by Steve Matteson."));
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		if(!isStandardEdition)
		{
			stringBuilder.Append(OloLocalize.Translations._("This software is based in part on OpenEXR"));
			stringBuilder.Append(", copyright (c) 2006, Industrial Light & Magic, a division of Lucasfilm Entertainment Company Ltd. Portions contributed and copyright held by others as indicated. All rights reserved.");
			stringBuilder.AppendLine();
			stringBuilder.AppendLine();
		}
		Copyright_Label.Text = stringBuilder.ToString();
	}

	protected override void Dispose(bool disposing)
	{
		if(disposing && components != null) components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.panel1 = new System.Windows.Forms.Panel();
		this.panel3 = new System.Windows.Forms.Panel();
		this.Ok_Button = new System.Windows.Forms.Button();
		this.panel4 = new System.Windows.Forms.Panel();
		this.Copyright_Label = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.LogoPanel = new System.Windows.Forms.Panel();
		this.VersionLabel = new System.Windows.Forms.Label();
		this.panel1.SuspendLayout();
		this.panel3.SuspendLayout();
		this.panel4.SuspendLayout();
		this.LogoPanel.SuspendLayout();
		this.SuspendLayout();
		//
		// panel1
		//
		this.panel1.BackColor = System.Drawing.Color.FromArgb(43, 43, 43);
		this.panel1.Controls.Add(this.panel3);
		this.panel1.Controls.Add(this.panel4);
		this.panel1.Controls.Add(this.label4);
		this.panel1.Controls.Add(this.label3);
		this.panel1.Controls.Add(this.LogoPanel);
		this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel1.ForeColor = System.Drawing.Color.Gainsboro;
		this.panel1.Location = new System.Drawing.Point(0, 0);
		this.panel1.Margin = new System.Windows.Forms.Padding(0);
		this.panel1.Name = "panel1";
		this.panel1.Size = new System.Drawing.Size(383, 400);
		this.panel1.TabIndex = 0;
		//
		// panel3
		//
		this.panel3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.panel3.BackColor = System.Drawing.Color.FromArgb(28, 28, 28);
		this.panel3.Controls.Add(this.Ok_Button);
		this.panel3.Location = new System.Drawing.Point(0, 362);
		this.panel3.Name = "panel3";
		this.panel3.Size = new System.Drawing.Size(383, 38);
		this.panel3.TabIndex = 2;
		//
		// Ok_Button
		//
		this.Ok_Button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.Ok_Button.AutoSize = true;
		this.Ok_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.Ok_Button.ForeColor = System.Drawing.SystemColors.ControlText;
		this.Ok_Button.Location = new System.Drawing.Point(296, 8);
		this.Ok_Button.Name = "Ok_Button";
		this.Ok_Button.Size = new System.Drawing.Size(75, 23);
		this.Ok_Button.TabIndex = 0;
		this.Ok_Button.Text = "OK";
		this.Ok_Button.UseVisualStyleBackColor = true;
		//
		// panel4
		//
		this.panel4.AutoScroll = true;
		this.panel4.BackColor = System.Drawing.Color.FromArgb(75, 75, 75);
		this.panel4.Controls.Add(this.Copyright_Label);
		this.panel4.ForeColor = System.Drawing.Color.Gainsboro;
		this.panel4.Location = new System.Drawing.Point(12, 246);
		this.panel4.Name = "panel4";
		this.panel4.Padding = new Padding(4);
		this.panel4.Size = new System.Drawing.Size(359, 103);
		this.panel4.TabIndex = 17;
		//
		// Copyright_Label
		//
		this.Copyright_Label.AutoSize = true;
		this.Copyright_Label.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
		this.Copyright_Label.ForeColor = System.Drawing.Color.FromArgb(250, 250, 250);
		this.Copyright_Label.Location = new Point(7, 4);
		this.Copyright_Label.MaximumSize = new Size(325, 1000);
		this.Copyright_Label.Name = "Copyright_Label";
		this.Copyright_Label.Size = new Size(56, 13);
		this.Copyright_Label.TabIndex = 0;
		this.Copyright_Label.Text = "Copyrights";
		//
		// label4
		//
		this.label4.AutoSize = true;
		this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
		this.label4.ForeColor = System.Drawing.Color.Gainsboro;
		this.label4.ImageAlign = System.Drawing.ContentAlignment.TopRight;
		this.label4.Location = new System.Drawing.Point(213, 182);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(113, 52);
		this.label4.TabIndex = 16;
		this.label4.Text = "Hugo Renard\r\n\r\nMarc Renard\r\nLucas Perrin";
		//
		// label3
		//
		this.label3.AutoSize = true;
		this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
		this.label3.ForeColor = System.Drawing.Color.Gainsboro;
		this.label3.ImageAlign = System.Drawing.ContentAlignment.TopRight;
		this.label3.Location = new System.Drawing.Point(31, 182);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(183, 39);
		this.label3.TabIndex = 15;
		this.label3.Text = "Written by:\r\n\r\nInspiration and additonal code:";
		this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
		//
		// LogoPanel
		//
		this.LogoPanel.BackColor = System.Drawing.Color.FromArgb(28, 28, 28);
		this.LogoPanel.BackgroundImage = ImageResources.GetAboutEclipseHdrProImage();
		this.LogoPanel.Controls.Add(this.VersionLabel);
		this.LogoPanel.Location = new System.Drawing.Point(0, 0);
		this.LogoPanel.Margin = new Padding(0);
		this.LogoPanel.Name = "LogoPanel";
		this.LogoPanel.Size = new System.Drawing.Size(383, 174);
		this.LogoPanel.TabIndex = 1;
		//
		// VersionLabel
		//
		this.VersionLabel.ForeColor = System.Drawing.Color.Gainsboro;
		this.VersionLabel.Location = new System.Drawing.Point(176, 137);
		this.VersionLabel.Name = "VersionLabel";
		this.VersionLabel.Size = new System.Drawing.Size(195, 13);
		this.VersionLabel.TabIndex = 10;
		this.VersionLabel.Text = "Version";
		this.VersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		//
		// cAboutForm
		//
		this.AcceptButton = this.Ok_Button;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.Color.FromArgb(43, 43, 43);
		this.ClientSize = new System.Drawing.Size(383, 400);
		this.Controls.Add(this.panel1);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.Name = "cAboutForm";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "cAboutForm";
		this.panel1.ResumeLayout(false);
		this.panel1.PerformLayout();
		this.panel3.ResumeLayout(false);
		this.panel3.PerformLayout();
		this.panel4.ResumeLayout(false);
		this.panel4.PerformLayout();
		this.LogoPanel.ResumeLayout(false);
		this.ResumeLayout(false);
	}
}
}
