using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui;
using App.Color;

namespace App.Presets
{
	/// <summary>
	/// The Edit room's Denoise panel: the exposure, contrast, brightness, saturation and white
	/// balance with which the averaged stack of a Denoise project is rendered, each bound to the
	/// HdrRenderer property it edits.
	/// </summary>
	internal class cANSToolsControl : UserControl
	{
		private FloatSlider[] sliders;

		private cWhiteBalanceChooser whiteBalanceChooser;

		private HdrRenderer renderer;

		public cANSToolsControl()
		{
			SuspendLayout();
			int top = 0;
			sliders = new FloatSlider[4];
			float[] ranges = { -5f, 5f, -100f, 100f, -100f, 100f, 0f, 200f };
			for (int i = 0; i < sliders.Length; i++)
			{
				sliders[i] = new FloatSlider();
				sliders[i].SetRange(ranges[i * 2], ranges[i * 2 + 1]);
				sliders[i].Location = new Point(0, top);
				sliders[i].Width = 289;
				Controls.Add(sliders[i]);
				top += sliders[i].Height + 2;
			}
			whiteBalanceChooser = new cWhiteBalanceChooser();
			whiteBalanceChooser.Location = new Point(0, top);
			whiteBalanceChooser.Width = 289;
			Controls.Add(whiteBalanceChooser);
			Size = new Size(289, top + whiteBalanceChooser.Height);
			ResumeLayout(false);
		}

		/// <summary>Binds the panel to the project's renderer.</summary>
		public void Bind(DenoiseProject project)
		{
			Unbind();
			renderer = project.Engine;
			FloatProperty[] values = { renderer.BaseExposure, renderer.ContrastLevel, renderer.BrightnessLevel, renderer.SaturationLevel };
			for (int i = 0; i < sliders.Length; i++)
			{
				sliders[i].Bind(values[i]);
			}
			whiteBalanceChooser.BindSettings(renderer.WhiteBalance);
		}

		/// <summary>Unbinds the panel; it is disabled until bound again.</summary>
		public void Unbind()
		{
			if (renderer != null)
			{
				foreach (FloatSlider slider in sliders)
				{
					slider.Unbind();
				}
				whiteBalanceChooser.UnbindSettings();
				renderer = null;
			}
		}
	}
}
