using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui;
using App.Color;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// The Edit room's tone-mapping panel: operator, strength, exposure, contrast, brightness,
	/// saturation, white balance, curves and duo tone, each bound to the HdrRenderer property it
	/// edits. Dragging changes the property live; releasing records the change in the history.
	/// </summary>
	internal class cTMToolsControl : UserControl
	{
		private ComboBox operatorBox;

		private EnumPropertyHost operatorHost;

		private FloatSlider[] sliders;

		private CheckBox autoExposureBox;

		private BoolPropertyEditor autoExposureHost;

		private cWhiteBalanceChooser whiteBalanceChooser;

		private ComboBox curveBox;

		private CurveEditor curveEditor;

		private CheckBox duoToneBox;

		private BoolPropertyEditor duoToneHost;

		private HsbColorPicker[] duoTonePickers;

		private HdrRenderer renderer;

		private int top;

		public cTMToolsControl()
		{
			SuspendLayout();
			operatorBox = new ComboBox();
			operatorBox.DropDownStyle = ComboBoxStyle.DropDownList;
			operatorBox.SelectionChangeCommitted += new EventHandler(OnOperatorCommitted);
			AddRow(operatorBox, 24);
			operatorHost = new EnumPropertyHost(operatorBox);
			operatorHost.AddValueChanged(new EventHandler(OnOperatorChanged));
			sliders = new FloatSlider[8];
			float[] ranges = { -100f, 100f, -5f, 5f, -5f, 5f, -100f, 100f, -100f, 100f, 0f, 200f, -100f, 100f, 0f, 100f };
			for (int i = 0; i < sliders.Length; i++)
			{
				sliders[i] = new FloatSlider();
				sliders[i].SetRange(ranges[i * 2], ranges[i * 2 + 1]);
				if (i == 2)
				{
					autoExposureBox = AddCheckBox(out autoExposureHost);
				}
				if (i == 7)
				{
					duoToneBox = AddCheckBox(out duoToneHost);
					duoTonePickers = new HsbColorPicker[2];
					for (int p = 0; p < 2; p++)
					{
						duoTonePickers[p] = new HsbColorPicker();
						duoTonePickers[p].Location = new Point(30 + p * 130, top);
						duoTonePickers[p].AddColorChanged(new ColorChangedEventHandler(OnDuoToneColorChanged));
						duoTonePickers[p].AddValueChanged(new EventHandler(OnDuoToneColorApplied));
						Controls.Add(duoTonePickers[p]);
					}
					top += 116;
				}
				AddRow(sliders[i], sliders[i].Height);
			}
			whiteBalanceChooser = new cWhiteBalanceChooser();
			AddRow(whiteBalanceChooser, whiteBalanceChooser.Height);
			curveBox = new ComboBox();
			curveBox.DropDownStyle = ComboBoxStyle.DropDownList;
			curveBox.SelectedIndexChanged += new EventHandler(OnCurveSelected);
			AddRow(curveBox, 24);
			curveEditor = new CurveEditor();
			AddRow(curveEditor, curveEditor.Height);
			Size = new Size(289, top);
			ResumeLayout(false);
			Unbind();
		}

		private void AddRow(Control control, int height)
		{
			control.Location = new Point(control is ComboBox ? 4 : 0, top);
			control.Width = control is ComboBox ? 281 : 289;
			Controls.Add(control);
			top += height + 2;
		}

		private CheckBox AddCheckBox(out BoolPropertyEditor host)
		{
			CheckBox box = new CheckBox();
			box.Click += new EventHandler(OnCheckBoxClicked);
			AddRow(box, 20);
			host = new BoolPropertyEditor(box);
			host.AddValueChanged(new EventHandler(OnBoolChanged));
			return box;
		}

		/// <summary>Binds the panel to the project's renderer.</summary>
		public void Bind(HdrProject project)
		{
			Unbind();
			renderer = project.Engine;
			FloatProperty[] values = { renderer.BasicStrength, renderer.HdrExposure, renderer.BaseExposure, renderer.ContrastLevel, renderer.BrightnessLevel, renderer.SaturationLevel, renderer.HdrContrast, renderer.DuoToneMix };
			for (int i = 0; i < sliders.Length; i++)
			{
				sliders[i].Bind(values[i]);
			}
			operatorBox.Items.Clear();
			operatorBox.Items.AddRange(renderer.toneMappingOperator.Descriptions);
			operatorHost.Bind(renderer.toneMappingOperator);
			autoExposureBox.Text = renderer.AutoExposure.GetLabel();
			autoExposureHost.AttachBoolProperty(renderer.AutoExposure);
			duoToneBox.Text = renderer.DuoToneEnabled.GetLabel();
			duoToneHost.AttachBoolProperty(renderer.DuoToneEnabled);
			whiteBalanceChooser.BindSettings(renderer.WhiteBalance);
			foreach (ControlPointSettings curve in Curves())
			{
				curveBox.Items.Add(curve.GetLabel());
			}
			curveBox.SelectedIndex = 0;
			renderer.DuoToneFirstColor.AddChangedListener(new EventHandler(OnDuoToneChanged));
			renderer.DuoToneSecondColor.AddChangedListener(new EventHandler(OnDuoToneChanged));
			OnDuoToneChanged(null, EventArgs.Empty);
			SetControlsEnabled(true);
		}

		/// <summary>Unbinds the panel; it is empty and disabled until bound again.</summary>
		public void Unbind()
		{
			if (renderer != null)
			{
				foreach (FloatSlider slider in sliders)
				{
					slider.Unbind();
				}
				operatorHost.Unbind();
				autoExposureHost.Unbind();
				duoToneHost.Unbind();
				whiteBalanceChooser.UnbindSettings();
				renderer.DuoToneFirstColor.RemoveChangedListener(new EventHandler(OnDuoToneChanged));
				renderer.DuoToneSecondColor.RemoveChangedListener(new EventHandler(OnDuoToneChanged));
				renderer = null;
			}
			curveEditor.SetCurve(null);
			curveBox.Items.Clear();
			operatorBox.Items.Clear();
			SetControlsEnabled(false);
		}

		private void SetControlsEnabled(bool enabled)
		{
			operatorBox.Enabled = enabled;
			autoExposureBox.Enabled = enabled;
			duoToneBox.Enabled = enabled;
			curveBox.Enabled = enabled;
			duoTonePickers[0].Enabled = enabled;
			duoTonePickers[1].Enabled = enabled;
		}

		private ControlPointSettings[] Curves()
		{
			return new ControlPointSettings[] { renderer.BrightnessCurve, renderer.SaturationCurve, renderer.HueToHueCurve, renderer.HueToSaturationCurve, renderer.HueToIntensityCurve };
		}

		private void OnOperatorChanged(object sender, EventArgs e)
		{
			EnumProperty property = operatorHost.GetBoundItem();
			if (property != null)
			{
				operatorBox.SelectedIndex = Array.IndexOf(property.Tags, property.SelectedTag);
				// The global operator has a strength of its own; the first slider edits the one in use.
				FloatProperty strength = renderer.toneMappingOperator.ToneMappingOperator == DrabeVex.eToneMappingOperator.kToneMappingOperator_Global ? renderer.GlobalOperatorStrength : renderer.BasicStrength;
				sliders[0].Unbind();
				sliders[0].Bind(strength);
			}
		}

		private void OnOperatorCommitted(object sender, EventArgs e)
		{
			EnumProperty property = operatorHost.GetBoundItem();
			if (property != null && operatorBox.SelectedIndex >= 0)
			{
				property.TrySelectTag(property.Tags[operatorBox.SelectedIndex]);
			}
		}

		private void OnBoolChanged(object sender, EventArgs e)
		{
			BoolPropertyEditor host = (BoolPropertyEditor)sender;
			if (host.GetBoolProperty() != null)
			{
				(host == autoExposureHost ? autoExposureBox : duoToneBox).Checked = host.GetBoolProperty().GetBoolValue();
			}
		}

		private void OnCheckBoxClicked(object sender, EventArgs e)
		{
			BoolPropertyEditor host = sender == autoExposureBox ? autoExposureHost : duoToneHost;
			if (host.GetBoolProperty() != null)
			{
				host.GetBoolProperty().TrySetBoolValue(((CheckBox)sender).Checked);
			}
		}

		private void OnCurveSelected(object sender, EventArgs e)
		{
			if (renderer != null && curveBox.SelectedIndex >= 0)
			{
				curveEditor.SetCurve(Curves()[curveBox.SelectedIndex]);
			}
		}

		private HsbColor DuoToneColor(object picker)
		{
			return picker == duoTonePickers[0] ? renderer.DuoToneFirstColor : renderer.DuoToneSecondColor;
		}

		private void OnDuoToneChanged(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(OnDuoToneChanged), new object[] { sender, e });
				return;
			}
			if (renderer != null)
			{
				foreach (HsbColorPicker picker in duoTonePickers)
				{
					HsbColor color = DuoToneColor(picker);
					picker.SetValues(color.GetHue(), color.GetSaturation(), color.GetBrightness(), false);
				}
			}
		}

		/// <summary>A colour being picked is shown live; a finished one is recorded.</summary>
		private void OnDuoToneColorChanged(object sender, ColorChangedEventArgs e)
		{
			if (renderer != null)
			{
				HsbColorPicker picker = (HsbColorPicker)sender;
				if (e.Notify)
				{
					DuoToneColor(picker).SetHsbAndRefresh(picker.GetHueValue(), picker.GetSaturationValue(), picker.GetBrightnessValue());
				}
				else
				{
					DuoToneColor(picker).SetHsb(picker.GetHueValue(), picker.GetSaturationValue(), picker.GetBrightnessValue());
				}
			}
		}

		private void OnDuoToneColorApplied(object sender, EventArgs e)
		{
			OnDuoToneColorChanged(sender, new ColorChangedEventArgs(true));
		}
	}

	/// <summary>A captioned slider bound to a FloatProperty, over a linear range.</summary>
	internal class FloatSlider : FloatPropertyControlBase
	{
		private Panel panel;

		private Label caption;

		private Label valueLabel;

		private TrackBar bar;

		private LinearMapping mapping;

		/// <summary>The bar changed the value since it was last recorded (or set from outside).</summary>
		private bool moved;

		protected override Control CreateContent()
		{
			panel = new Panel();
			panel.Size = new Size(289, 44);
			caption = new Label();
			caption.Location = new Point(4, 0);
			caption.Size = new Size(200, 15);
			caption.DoubleClick += new EventHandler(OnReset);
			valueLabel = new Label();
			valueLabel.Location = new Point(204, 0);
			valueLabel.Size = new Size(80, 15);
			valueLabel.TextAlign = ContentAlignment.TopRight;
			bar = new TrackBar();
			bar.AutoSize = false;
			bar.Location = new Point(0, 16);
			bar.Size = new Size(289, 28);
			bar.Maximum = 1000;
			bar.SmallChange = 5;
			bar.LargeChange = 50;
			bar.TickStyle = TickStyle.None;
			bar.Scroll += new EventHandler(OnScroll);
			bar.MouseUp += new MouseEventHandler(OnCommit);
			bar.KeyUp += new KeyEventHandler(OnKeyCommit);
			panel.Controls.Add(caption);
			panel.Controls.Add(valueLabel);
			panel.Controls.Add(bar);
			return panel;
		}

		protected override Control GetTargetControl()
		{
			return panel;
		}

		public void SetRange(float minimum, float maximum)
		{
			mapping = new LinearMapping(0f, minimum, 1000f, maximum);
		}

		public override void Bind(FloatProperty property)
		{
			base.Bind(property);
			caption.Text = property.GetLabel();
			OnSourceChanged(EventArgs.Empty);
		}

		protected override void OnSourceChanged(EventArgs e)
		{
			moved = false;
			if (source != null)
			{
				float value = source.GetFloatValue();
				bar.Value = Math.Max(0, Math.Min(1000, (int)Math.Round(mapping.Map(value))));
				valueLabel.Text = value.ToString("0.##");
			}
		}

		private void OnScroll(object sender, EventArgs e)
		{
			if (source != null && source.GetFloatValue() != mapping.Evaluate(bar.Value))
			{
				source.SetFloatValue(mapping.Evaluate(bar.Value));
				moved = true;
			}
		}

		private void OnCommit(object sender, MouseEventArgs e)
		{
			if (source != null && moved)
			{
				moved = false;
				source.TrySetFloatValue(mapping.Evaluate(bar.Value));
			}
		}

		private void OnKeyCommit(object sender, KeyEventArgs e)
		{
			OnCommit(sender, null);
		}

		private void OnReset(object sender, EventArgs e)
		{
			if (source != null)
			{
				source.ResetFloatValue();
			}
		}
	}

	/// <summary>
	/// Draws a ControlPointSettings curve and edits its points: drag a point to move it, click
	/// beside the curve to add one, right-click a point to remove it.
	/// </summary>
	internal class CurveEditor : Control
	{
		private ControlPointHost host;

		private int dragIndex;

		private bool moved;

		public CurveEditor()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			Size = new Size(289, 180);
			dragIndex = -1;
			host = new ControlPointHost(this);
			host.AddValueChanged(new EventHandler(OnCurveChanged));
		}

		public void SetCurve(ControlPointSettings curve)
		{
			if (host.GetSettings() != null)
			{
				host.Unbind();
			}
			if (curve != null)
			{
				host.SetSettings(curve);
			}
			dragIndex = -1;
			Invalidate();
		}

		private void OnCurveChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		private RectangleF Area()
		{
			return new RectangleF(44f, 6f, Height - 12f, Height - 12f);
		}

		private PointF ToScreen(float x, float y)
		{
			RectangleF area = Area();
			return new PointF(area.Left + x * area.Width, area.Bottom - y * area.Height);
		}

		private PointF ToCurve(Point point)
		{
			RectangleF area = Area();
			return new PointF(Math.Max(0f, Math.Min(1f, (point.X - area.Left) / area.Width)), Math.Max(0f, Math.Min(1f, (area.Bottom - point.Y) / area.Height)));
		}

		private int FindPoint(Point point)
		{
			ControlPointSettings curve = host.GetSettings();
			for (int i = 0; i < curve.GetPointCount(); i++)
			{
				ControlPointValues values = curve.GetPoint(i).GetValues();
				PointF p = ToScreen(values.X, values.Y);
				if (Math.Abs(p.X - point.X) <= 5f && Math.Abs(p.Y - point.Y) <= 5f)
				{
					return i;
				}
			}
			return -1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(System.Drawing.Color.FromArgb(53, 53, 53));
			RectangleF area = Area();
			using (Pen grid = new Pen(System.Drawing.Color.FromArgb(90, 90, 90)))
			{
				for (int i = 0; i <= 4; i++)
				{
					g.DrawLine(grid, area.Left + i * area.Width / 4f, area.Top, area.Left + i * area.Width / 4f, area.Bottom);
					g.DrawLine(grid, area.Left, area.Top + i * area.Height / 4f, area.Right, area.Top + i * area.Height / 4f);
				}
			}
			ControlPointSettings curve = host.GetSettings();
			if (curve == null || !Enabled)
			{
				return;
			}
			PointF[] line = new PointF[(int)area.Width + 1];
			for (int i = 0; i < line.Length; i++)
			{
				float x = i / area.Width;
				line[i] = ToScreen(x, Math.Max(0f, Math.Min(1f, curve.EvaluateCurve(x))));
			}
			g.DrawLines(Pens.White, line);
			for (int i = 0; i < curve.GetPointCount(); i++)
			{
				ControlPointValues values = curve.GetPoint(i).GetValues();
				PointF p = ToScreen(values.X, values.Y);
				g.FillRectangle(i == dragIndex ? Brushes.Orange : Brushes.White, p.X - 3f, p.Y - 3f, 7f, 7f);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			ControlPointSettings curve = host.GetSettings();
			if (curve != null && Enabled && Area().Contains(e.Location))
			{
				int index = FindPoint(e.Location);
				PointF p = ToCurve(e.Location);
				moved = false;
				if (e.Button == MouseButtons.Right)
				{
					if (index >= 0)
					{
						curve.RemovePoint(index);
					}
				}
				else if (index >= 0)
				{
					dragIndex = index;
				}
				else
				{
					dragIndex = curve.AddPoint(p.X, p.Y);
				}
				Invalidate();
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			ControlPointSettings curve = host.GetSettings();
			if (curve != null && dragIndex >= 0 && e.Button == MouseButtons.Left)
			{
				PointF p = ToCurve(e.Location);
				dragIndex = curve.SetPointCore(dragIndex, p.X, p.Y);
				moved = true;
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			ControlPointSettings curve = host.GetSettings();
			if (curve != null && dragIndex >= 0 && moved)
			{
				PointF p = ToCurve(e.Location);
				curve.SetPoint(dragIndex, p.X, p.Y);
			}
			dragIndex = -1;
			moved = false;
			Invalidate();
			base.OnMouseUp(e);
		}
	}
}
