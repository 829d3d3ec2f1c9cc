using System;
using System.Drawing;
using System.Windows.Forms;
using OloLocalize;

namespace App.Color
{
	/// <summary>
	/// Temperature and tint sliders of the white balance. Moving a slider reports the white point
	/// (x, y) of the chosen temperature and tint as it changes, and again as applied when the
	/// mouse or key is released.
	/// </summary>
	internal class cWhiteBalanceControl : UserControl
	{
		private TrackBar temperatureBar;

		private TrackBar tintBar;

		private Label temperatureLabel;

		private Label tintLabel;

		private EventHandler valueChanged;

		private EventHandler valueApplied;

		// Set by a slider move, so a release applies only a real change.
		private bool moved;

		public cWhiteBalanceControl()
		{
			SuspendLayout();
			temperatureLabel = AddLabel(0);
			temperatureBar = AddBar(16, 2000, 12000, 50, 500);
			tintLabel = AddLabel(46);
			tintBar = AddBar(62, -150, 150, 1, 10);
			Size = new Size(289, 92);
			ResumeLayout(false);
			ShowValues();
		}

		private Label AddLabel(int top)
		{
			Label label = new Label();
			label.Location = new Point(4, top);
			label.Size = new Size(280, 15);
			Controls.Add(label);
			return label;
		}

		private TrackBar AddBar(int top, int minimum, int maximum, int smallChange, int largeChange)
		{
			TrackBar bar = new TrackBar();
			bar.AutoSize = false;
			bar.Location = new Point(0, top);
			bar.Size = new Size(289, 28);
			bar.Minimum = minimum;
			bar.Maximum = maximum;
			bar.SmallChange = smallChange;
			bar.LargeChange = largeChange;
			bar.TickStyle = TickStyle.None;
			bar.Scroll += new EventHandler(OnScroll);
			bar.MouseUp += new MouseEventHandler(OnBarMouseUp);
			bar.KeyUp += new KeyEventHandler(OnBarKeyUp);
			Controls.Add(bar);
			return bar;
		}

		private void ShowValues()
		{
			temperatureLabel.Text = Translations._("Temperature") + ": " + temperatureBar.Value + " K";
			tintLabel.Text = Translations._("Tint") + ": " + tintBar.Value;
		}

		private void OnScroll(object sender, EventArgs e)
		{
			ShowValues();
			if (valueChanged != null)
			{
				valueChanged(this, EventArgs.Empty);
			}
			// After the live change: its refresh comes back through SetValues, which clears the flag.
			moved = true;
		}

		private void OnBarMouseUp(object sender, MouseEventArgs e)
		{
			if (moved && valueApplied != null)
			{
				moved = false;
				valueApplied(this, EventArgs.Empty);
			}
		}

		private void OnBarKeyUp(object sender, KeyEventArgs e)
		{
			OnBarMouseUp(sender, null);
		}

		/// <summary>Adds a handler of the live change.</summary>
		public void AddValueChanged(EventHandler handler)
		{
			valueChanged += handler;
		}

		/// <summary>Adds a handler of the applied change.</summary>
		public void AddValueApplied(EventHandler handler)
		{
			valueApplied += handler;
		}

		/// <summary>The x of the chosen white point.</summary>
		public float GetWhiteX()
		{
			float x = 0f, y = 0f;
			XyYConverter.TemperatureTintToXy(temperatureBar.Value, tintBar.Value, ref x, ref y);
			return x;
		}

		/// <summary>The y of the chosen white point.</summary>
		public float GetWhiteY()
		{
			float x = 0f, y = 0f;
			XyYConverter.TemperatureTintToXy(temperatureBar.Value, tintBar.Value, ref x, ref y);
			return y;
		}

		/// <summary>Shows the white point's temperature and tint.</summary>
		public void SetValues(float x, float y, float temperature, float tint)
		{
			temperatureBar.Value = Math.Max(temperatureBar.Minimum, Math.Min(temperatureBar.Maximum, (int)Math.Round(temperature)));
			tintBar.Value = Math.Max(tintBar.Minimum, Math.Min(tintBar.Maximum, (int)Math.Round(tint)));
			moved = false;
			ShowValues();
		}
	}
}
