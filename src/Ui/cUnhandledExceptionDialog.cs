/*
 * Crash-report prompt that shows the application name and error text, an exit checkbox, and Send
 * and Don't Send buttons mapped to DialogResult.Yes and No. Construction builds the controls,
 * Localize swaps in translated templates, and Setup fills their {0} and {1} placeholders with the
 * application name and the current time. After the form closes, the caller reads the dialog result
 * and the public Exit_checkBox.
 */
namespace App.Ui
{
    using OloLocalize;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Media;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class cUnhandledExceptionDialog : Form
    {
        private Panel panel1;
        private Label Title_label;
        private Panel Icon_panel;
        private Label label1;
        private Label label3;
        private Label Error_label;
        private Label label4;
        public CheckBox Exit_checkBox;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label Next_label;
        private Label label6;
        private Button Dont_button;
        private Button Send_button;
        private Panel panel2;
        private Container components;

        /// <summary>
        /// If Setup throws, constructed stays false and the form is disposed rather than left
        /// half-built.
        /// </summary>
        public cUnhandledExceptionDialog(string pAppName, string pMessage, [MarshalAs(UnmanagedType.U1)] bool pShowExitCheckBox) : base()
        {
            bool constructed = false;
            try
            {
                this.Setup(pAppName, pMessage, pShowExitCheckBox);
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

        private void Setup(string appName, string message, [MarshalAs(UnmanagedType.U1)] bool showExitCheckBox)
        {
            // Localize must run before the string.Format calls below; otherwise it would overwrite
            // the filled-in text with raw templates.
            this.InitializeComponent();
            this.Localize();
            base.Text = appName;
            this.Title_label.Text = string.Format(this.Title_label.Text, appName);
            this.Next_label.Text = string.Format(this.Next_label.Text, appName);
            this.Exit_checkBox.Text = string.Format(this.Exit_checkBox.Text, appName);
            // A supplied message replaces the template entirely. With null, the template gets the
            // application name and DateTime.Now formatted in the current culture.
            if (message != null)
            {
                this.Error_label.Text = message;
            }
            else
            {
                DateTime now = DateTime.Now;
                this.Error_label.Text = string.Format(this.Error_label.Text, appName, now.ToString());
            }
            // When the checkbox is not offered, it is forced to checked and disabled so exiting
            // can't be undone. Next_label is also replaced with wording that doesn't mention the
            // box.
            if (!showExitCheckBox)
            {
                this.Exit_checkBox.Enabled = false;
                this.Exit_checkBox.Checked = true;
                this.Next_label.Text = string.Format(Translations.@_("{0} is unstable and will now exit. You may restart the application and try repeating your last action."), new object[] { appName });
            }
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.Icon_panel = new Panel();
            this.Title_label = new Label();
            this.label1 = new Label();
            this.label3 = new Label();
            this.Error_label = new Label();
            this.label4 = new Label();
            this.Exit_checkBox = new CheckBox();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.Dont_button = new Button();
            this.Send_button = new Button();
            this.Next_label = new Label();
            this.label6 = new Label();
            this.panel2 = new Panel();
            this.panel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            base.SuspendLayout();
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.BackColor = SystemColors.Window;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.Icon_panel);
            this.panel1.Controls.Add(this.Title_label);
            this.panel1.Location = new Point(-1, -1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(450, 0x3b);
            this.panel1.TabIndex = 0;
            this.Icon_panel.Location = new Point(10, 10);
            this.Icon_panel.Margin = new Padding(10, 10, 0, 0);
            this.Icon_panel.Name = "Icon_panel";
            this.Icon_panel.Size = new Size(0x20, 0x20);
            this.Icon_panel.TabIndex = 2;
            this.Icon_panel.Paint += new PaintEventHandler(this.Icon_panel_Paint);
            this.Title_label.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.Title_label.Location = new Point(0x35, 9);
            this.Title_label.Name = "Title_label";
            this.Title_label.Size = new Size(0x153, 0x2c);
            this.Title_label.TabIndex = 1;
            this.Title_label.Text = "{0} encountered a problem";
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(0x16, 0x8e);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0xbf, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Please tell us about this problem";
            this.label3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label3.Location = new Point(0x16, 0x9e);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x19e, 0x1f);
            this.label3.TabIndex = 4;
            this.label3.Text = "We have prepared an error report. You will be able to review and comment the report before sending it to us.";
            this.Error_label.AutoEllipsis = true;
            this.Error_label.AutoSize = true;
            this.Error_label.Location = new Point(0, 0);
            this.Error_label.Margin = new Padding(0);
            this.Error_label.MaximumSize = new Size(0x18a, 0);
            this.Error_label.Name = "Error_label";
            this.Error_label.Size = new Size(0xd0, 13);
            this.Error_label.TabIndex = 6;
            this.Error_label.Text = "An unexpected error occured in {0} on {1}.";
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label4.Location = new Point(0x16, 0x40);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x60, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "What happened";
            this.Exit_checkBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.Exit_checkBox.AutoSize = true;
            this.Exit_checkBox.Checked = true;
            this.Exit_checkBox.CheckState = CheckState.Checked;
            this.Exit_checkBox.Location = new Point(0x19, 0x105);
            this.Exit_checkBox.Name = "Exit_checkBox";
            this.Exit_checkBox.Size = new Size(60, 0x11);
            this.Exit_checkBox.TabIndex = 7;
            this.Exit_checkBox.Text = "Exit {0}";
            this.Exit_checkBox.UseVisualStyleBackColor = true;
            this.flowLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.flowLayoutPanel1.Controls.Add(this.Dont_button);
            this.flowLayoutPanel1.Controls.Add(this.Send_button);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new Point(-1, 0x119);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(450, 0x23);
            this.flowLayoutPanel1.TabIndex = 8;
            this.Dont_button.AutoSize = true;
            this.Dont_button.DialogResult = DialogResult.No;
            this.Dont_button.Location = new Point(0x16b, 6);
            this.Dont_button.Margin = new Padding(3, 6, 10, 3);
            this.Dont_button.Name = "Dont_button";
            this.Dont_button.Size = new Size(0x4d, 0x17);
            this.Dont_button.TabIndex = 1;
            this.Dont_button.Text = "&Don't Send";
            this.Dont_button.UseVisualStyleBackColor = true;
            this.Send_button.AutoSize = true;
            this.Send_button.DialogResult = DialogResult.Yes;
            this.Send_button.Location = new Point(0xd5, 6);
            this.Send_button.Margin = new Padding(3, 6, 10, 3);
            this.Send_button.Name = "Send_button";
            this.Send_button.Size = new Size(0x89, 0x17);
            this.Send_button.TabIndex = 0;
            this.Send_button.Text = "&Review and Send Report";
            this.Send_button.UseVisualStyleBackColor = true;
            this.Next_label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.Next_label.AutoEllipsis = true;
            this.Next_label.Location = new Point(0x16, 0xd7);
            this.Next_label.Name = "Next_label";
            this.Next_label.Size = new Size(0x19e, 0x1f);
            this.Next_label.TabIndex = 10;
            this.Next_label.Text = "{0} is unstable and will now exit. You may uncheck the box below to continue using the application (not recommended).";
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label6.Location = new Point(0x16, 0xc7);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x62, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "What to do next";
            this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel2.AutoScroll = true;
            this.panel2.BackColor = SystemColors.Control;
            this.panel2.Controls.Add(this.Error_label);
            this.panel2.Location = new Point(0x17, 0x51);
            this.panel2.Margin = new Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(0x19b, 50);
            this.panel2.TabIndex = 11;
            base.AcceptButton = this.Send_button;
            SizeF ef = new SizeF(6f, 13f);
            this.AutoScaleDimensions = ef;
            this.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.Dont_button;
            base.ClientSize = new Size(0x1c0, 0x13c);
            base.Controls.Add(this.panel2);
            base.Controls.Add(this.Next_label);
            base.Controls.Add(this.label6);
            base.Controls.Add(this.flowLayoutPanel1);
            base.Controls.Add(this.Exit_checkBox);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.panel1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "cUnhandledExceptionDialog";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "cUnhandledExceptionDialog";
            base.Shown += new EventHandler(this.cUnhandledExceptionDialog_Shown);
            this.panel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Draws the system exclamation icon at its natural size in the top-left corner of the
        /// 32×32 Icon_panel.
        /// </summary>
        private void Icon_panel_Paint(object sender, PaintEventArgs e)
        {
            Icon exclamation = SystemIcons.Exclamation;
            Rectangle targetRect = new Rectangle(0, 0, exclamation.Width, exclamation.Height);
            e.Graphics.DrawIconUnstretched(exclamation, targetRect);
        }

        /// <summary>
        /// The warning sound plays once the form first appears, not when it is built.
        /// </summary>
        private void cUnhandledExceptionDialog_Shown(object sender, EventArgs e)
        {
            SystemSounds.Exclamation.Play();
        }

        /// <summary>
        /// Translations must keep the {0} and {1} placeholders that Setup formats. A translation
        /// that uses a higher index such as {2} would make string.Format throw a FormatException.
        /// </summary>
        private void Localize()
        {
            this.Title_label.Text = Translations.@_("{0} encountered a problem");
            this.label1.Text = Translations.@_("Please tell us about this problem");
            this.label3.Text = Translations.@_("We have prepared an error report. You will be able to review and comment the report before sending it to us.");
            this.Error_label.Text = Translations.@_("An unexpected error occured in {0} on {1}.");
            this.label4.Text = Translations.@_("What happened");
            this.Exit_checkBox.Text = Translations.@_("Exit {0}");
            this.Send_button.Text = Translations.@_("Review and Send Report");
            this.Dont_button.Text = Translations.@_("Don't Send");
            this.Next_label.Text = Translations.@_("{0} is unstable and will now exit. You may uncheck the box below to continue using the application (not recommended).");
            this.label6.Text = Translations.@_("What to do next");
        }

        /// <summary>
        /// Base disposal sits in the finally block, so it runs even if disposing the components
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
