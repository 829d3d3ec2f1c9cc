using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Ui;

namespace App.Presets
{
internal class cAppExpirationControl : UserControl
{
	private IContainer components;

	private Label Title_Label;

	private Label Info_Label;

	private Label label3;

	private WebLinkControl cWebLinkControl1;

	protected override void Dispose(bool disposing)
	{
		if(disposing && components != null) components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		Title_Label = new Label();
		Info_Label = new Label();
		label3 = new Label();
		cWebLinkControl1 = new WebLinkControl();
		SuspendLayout();

		Title_Label.AutoSize = true;
		Title_Label.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
		Title_Label.Location = new Point(10, 9);
		Title_Label.Name = "Title_Label";
		Title_Label.Size = new Size(74, 20);
		Title_Label.TabIndex = 9;
		Title_Label.Text = "{0} Beta";

		Info_Label.AutoSize = true;
		Info_Label.Location = new Point(27, 37);
		Info_Label.Name = "Info_Label";
		Info_Label.Size = new Size(169, 13);
		Info_Label.TabIndex = 10;
		Info_Label.Text = "Your copy of {0} Beta has expired.";

		label3.AutoSize = true;
		label3.Location = new Point(27, 83);
		label3.Name = "label3";
		label3.Size = new Size(258, 13);
		label3.TabIndex = 11;
		label3.Text = "Please, visit Bravador web site to get the latest version:";

		cWebLinkControl1.AutoSize = true;
		cWebLinkControl1.SetAlwaysUnderline(false);
		cWebLinkControl1.SetOpenOnClick(true);
		cWebLinkControl1.SetImage(null);
		cWebLinkControl1.SetHoverImage(null);
		cWebLinkControl1.Location = new Point(112, 114);
		cWebLinkControl1.Name = "cWebLinkControl1";
		cWebLinkControl1.Size = new Size(89, 13);
		cWebLinkControl1.TabIndex = 12;
		cWebLinkControl1.TabStop = true;
		cWebLinkControl1.Text = "www.bravador.example";

		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(cWebLinkControl1);
		Controls.Add(label3);
		Controls.Add(Info_Label);
		Controls.Add(Title_Label);
		Name = "cAppExpirationControl";
		Size = new Size(347, 165);
		ResumeLayout(false);
		PerformLayout();
	}

	public cAppExpirationControl(string appName)
	{
		InitializeComponent();
		LocalizeTexts();
		Title_Label.Text = string.Format(Title_Label.Text, appName);
		Info_Label.Text = string.Format(Info_Label.Text, appName);
	}

	private void LocalizeTexts()
	{
		Title_Label.Text = OloLocalize.Translations._("{0} Beta");
		Info_Label.Text = OloLocalize.Translations._("Your copy of {0} Beta has expired.");
		label3.Text = OloLocalize.Translations._("Please, visit Bravador web site to get the latest version:");
	}
}
}
