using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui;
using App.Color;
using OloLocalize;

namespace App.Presets
{
	/// <summary>
	/// The Edit room's ReLight panel: exposure, brightness, contrast, saturation, white balance and
	/// the raw-linear curve of the mix, the ambient light, and the intensity and colour of the light
	/// group chosen in the list, each bound to the RelightRenderer property it edits.
	/// </summary>
	internal class cRLToolsControl : UserControl
	{
		private FloatSlider[] sliders;

		private cWhiteBalanceChooser whiteBalanceChooser;

		private CheckBox rawLinearBox;

		private BoolPropertyEditor rawLinearHost;

		private ComboBox ambientBox;

		private ComboBox lightBox;

		private FloatSlider intensitySlider;

		private cWhiteBalanceChooser colorChooser;

		private RelightRenderer stage;

		private int top;

		public cRLToolsControl()
		{
			SuspendLayout();
			sliders = new FloatSlider[4];
			float[] ranges = { -5f, 5f, -200f, 200f, -100f, 100f, 0f, 200f };
			for (int i = 0; i < sliders.Length; i++)
			{
				sliders[i] = new FloatSlider();
				sliders[i].SetRange(ranges[i * 2], ranges[i * 2 + 1]);
				AddRow(sliders[i], sliders[i].Height);
			}
			whiteBalanceChooser = new cWhiteBalanceChooser();
			AddRow(whiteBalanceChooser, whiteBalanceChooser.Height);
			rawLinearBox = new CheckBox();
			rawLinearBox.Click += new EventHandler(OnRawLinearClicked);
			AddRow(rawLinearBox, 20);
			rawLinearHost = new BoolPropertyEditor(rawLinearBox);
			rawLinearHost.AddValueChanged(new EventHandler(OnRawLinearChanged));
			AddRow(NewLabel(Translations._("Ambient Light")), 16);
			ambientBox = new ComboBox();
			ambientBox.DropDownStyle = ComboBoxStyle.DropDownList;
			ambientBox.SelectionChangeCommitted += new EventHandler(OnAmbientCommitted);
			AddRow(ambientBox, 24);
			AddRow(NewLabel(Translations._("Light Group")), 16);
			lightBox = new ComboBox();
			lightBox.DropDownStyle = ComboBoxStyle.DropDownList;
			lightBox.SelectedIndexChanged += new EventHandler(OnLightSelected);
			AddRow(lightBox, 24);
			intensitySlider = new FloatSlider();
			intensitySlider.SetRange(-5f, 5f);
			AddRow(intensitySlider, intensitySlider.Height);
			colorChooser = new cWhiteBalanceChooser();
			AddRow(colorChooser, colorChooser.Height);
			Size = new Size(289, top);
			ResumeLayout(false);
			Unbind();
		}

		private static Label NewLabel(string text)
		{
			Label label = new Label();
			label.Text = text;
			return label;
		}

		private void AddRow(Control control, int height)
		{
			control.Location = new Point(control is FloatSlider || control is cWhiteBalanceChooser ? 0 : 4, top);
			control.Width = control is FloatSlider || control is cWhiteBalanceChooser ? 289 : 281;
			Controls.Add(control);
			top += height + 2;
		}

		/// <summary>Binds the panel to the project's stage; the light groups follow with SetLightGroups.</summary>
		public void Bind(RelightProject project)
		{
			Unbind();
			stage = project.Renderer;
			FloatProperty[] values = { stage.exposure, stage.brightness, stage.contrast, stage.saturation };
			for (int i = 0; i < sliders.Length; i++)
			{
				sliders[i].Bind(values[i]);
			}
			whiteBalanceChooser.BindSettings(stage.whiteBalance);
			rawLinearBox.Text = stage.useRawLinearCurve.GetLabel();
			rawLinearHost.AttachBoolProperty(stage.useRawLinearCurve);
			rawLinearBox.Enabled = true;
			stage.ambientLightIndex.AddChangedListener(new EventHandler(OnAmbientChanged));
		}

		/// <summary>Unbinds the panel; it is empty and disabled until bound again.</summary>
		public void Unbind()
		{
			if (stage != null)
			{
				foreach (FloatSlider slider in sliders)
				{
					slider.Unbind();
				}
				whiteBalanceChooser.UnbindSettings();
				rawLinearHost.Unbind();
				stage.ambientLightIndex.RemoveChangedListener(new EventHandler(OnAmbientChanged));
				stage = null;
			}
			intensitySlider.Unbind();
			colorChooser.UnbindSettings();
			lightBox.Items.Clear();
			ambientBox.Items.Clear();
			rawLinearBox.Enabled = false;
			lightBox.Enabled = false;
			ambientBox.Enabled = false;
		}

		/// <summary>
		/// Offers one light group per stack image (at most six) and shows the ambient light
		/// (-1 for none).
		/// </summary>
		public void SetLightGroups(int lightCount, int ambientLightIndex)
		{
			if (stage == null)
			{
				return;
			}
			int count = Math.Min(lightCount, RelightRenderer.StageCount);
			lightBox.Items.Clear();
			ambientBox.Items.Clear();
			ambientBox.Items.Add(Translations._("None"));
			for (int i = 0; i < count; i++)
			{
				string name = Translations._("Light {0}", i + 1);
				lightBox.Items.Add(name);
				ambientBox.Items.Add(name);
			}
			ambientBox.SelectedIndex = Math.Max(0, Math.Min(count, ambientLightIndex + 1));
			lightBox.Enabled = count > 0;
			ambientBox.Enabled = count > 0;
			if (count > 0)
			{
				lightBox.SelectedIndex = 0;
			}
		}

		private void OnLightSelected(object sender, EventArgs e)
		{
			int index = lightBox.SelectedIndex;
			intensitySlider.Unbind();
			colorChooser.UnbindSettings();
			if (stage != null && index >= 0)
			{
				intensitySlider.Bind(stage.intensityLevels[index]);
				colorChooser.BindSettings(stage.colorLevels[index]);
			}
		}

		private void OnAmbientCommitted(object sender, EventArgs e)
		{
			if (stage != null && ambientBox.SelectedIndex >= 0)
			{
				IntProperty ambient = stage.ambientLightIndex;
				if (ambient.GetIntValue() != ambientBox.SelectedIndex - 1)
				{
					ambient.SetIntValue(ambientBox.SelectedIndex - 1);
					ambient.NotifyOwner();
				}
			}
		}

		private void OnAmbientChanged(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(OnAmbientChanged), new object[] { sender, e });
				return;
			}
			if (stage != null && ambientBox.Items.Count > 0)
			{
				ambientBox.SelectedIndex = Math.Max(0, Math.Min(ambientBox.Items.Count - 1, stage.ambientLightIndex.GetIntValue() + 1));
			}
		}

		private void OnRawLinearChanged(object sender, EventArgs e)
		{
			if (rawLinearHost.GetBoolProperty() != null)
			{
				rawLinearBox.Checked = rawLinearHost.GetBoolProperty().GetBoolValue();
			}
		}

		private void OnRawLinearClicked(object sender, EventArgs e)
		{
			if (rawLinearHost.GetBoolProperty() != null)
			{
				rawLinearHost.GetBoolProperty().TrySetBoolValue(rawLinearBox.Checked);
			}
		}
	}
}
