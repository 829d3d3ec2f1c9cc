/*
 * Shows a hue track and a saturation bar over a background image, drawn in a fixed 112 by 112
 * design space scaled to the control's smaller side. Mouse positions are turned back into design
 * units and given to both tracks. Each track value goes through SetValues, which stores it, syncs
 * both tracks, repaints and raises colorChanged. Mouse-up raises valueChanged if either track
 * reports a change. Brightness is changed only through SetValues.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Ui;

namespace App.Color
{
	internal class HsbColorPicker : UserControl
	{
		private HsbPickerMode mode;

		private HueTrack hueTrack;

		private ValueTrack saturationTrack;

		private Image backImage;

		private float hue;

		private float saturation;

		private float brightness;

		private ColorChangedEventHandler colorChanged;

		private EventHandler valueChanged;

		public HsbColorPicker()
		{
			bool initialized = false;
			try
			{
				// These styles make all painting go through OnPaint into a double buffer.
				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, value: true);
				AutoScaleMode = AutoScaleMode.Font;
				hue = 0f;
				saturation = 0f;
				brightness = 1f;
				mode = HsbPickerMode.Value1;
				ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(HsbColorPicker));
				backImage = (Image)componentResourceManager.GetObject("HSBControlBack");
				Size = new Size(112, 112);
				hueTrack = new HueTrack(GainLevel.Value3);
				// Bounds are in design units; the one-pixel saturation track at y 53 runs through
				// the middle of the 13-unit-high gradient bar OnPaint draws at y 47.
				hueTrack.SetBounds(new Rectangle(7, 7, 93, 93));
				hueTrack.SetMinimum(0f);
				hueTrack.SetMaximum(360f);
				hueTrack.SetValue(hue);
				saturationTrack = new ValueTrack(GainLevel.Value1);
				saturationTrack.SetBounds(new Rectangle(17, 53, 74, 1));
				saturationTrack.SetMinimum(0f);
				saturationTrack.SetMaximum(1f);
				saturationTrack.SetValue(saturation);
				saturationTrack.SetThumbHeight(13f);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					Dispose(true);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			graphics.Clear(BackColor);
			// E.g. a 224 by 168 control gives scale 168 / 112 = 1.5.
			float scale = (float)(Math.Min(Width, Height) / 112.0);
			graphics.ScaleTransform(scale, scale);
			if (mode == HsbPickerMode.Value1)
			{
				graphics.DrawImage(backImage, 0, 0, 112, 112);
			}
			// A disabled control gets a half-transparent BackColor wash and returns before the
			// tracks are drawn.
			if (!Enabled)
			{
				SolidBrush solidBrush = new SolidBrush(System.Drawing.Color.FromArgb(128, BackColor.R, BackColor.G, BackColor.B));
				graphics.FillRectangle(solidBrush, 0, 0, 112, 112);
				solidBrush.Dispose();
				return;
			}
			Pen pen = new Pen(System.Drawing.Color.Black, 1f);
			Pen pen2 = new Pen(System.Drawing.Color.Black, 2f);
			if (mode == HsbPickerMode.Value1)
			{
				graphics.SmoothingMode = SmoothingMode.None;
				graphics.DrawImage(backImage, 0, 0, 112, 112);
				RectangleF gradientBar = new Rectangle(17, 47, 74, 13);
				// The bar runs horizontally from white (saturation 0) to the current hue at full
				// saturation and brightness.
				System.Drawing.Color fullColor = HsbColor.HsbToColor(hue, 1f, 1f);
				LinearGradientBrush brush = new LinearGradientBrush(gradientBar, System.Drawing.Color.White, fullColor, 0f);
				graphics.FillRectangle(brush, gradientBar);
				brush.Dispose();
				SolidBrush previewBrush = new SolidBrush(HsbColor.HsbToColor(hue, saturation, brightness));
				graphics.FillRectangle(previewBrush, 90, 2, 16, 10);
				previewBrush.Dispose();
				hueTrack.Draw(graphics);
				// The clip keeps the saturation thumb inside the bar and stays in force for the
				// rest of this paint.
				graphics.SetClip(gradientBar);
				saturationTrack.Draw(graphics);
			}
			pen.Dispose();
			pen2.Dispose();
		}

		/// <summary>Mouse positions go to the tracks in design units, as OnPaint scales them.</summary>
		private PointF ToDesign(Point point)
		{
			float scale = (float)(Math.Min(Width, Height) / 112.0);
			return new PointF(point.X / scale, point.Y / scale);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Both tracks are offered the same point, each applying its own value without the
				// notify flag.
				if (hueTrack.BeginDrag(ToDesign(e.Location)))
				{
					ApplyHue(hueTrack.GetValue(), false);
				}
				if (saturationTrack.BeginDrag(ToDesign(e.Location)))
				{
					ApplySaturation(saturationTrack.GetValue(), false);
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (hueTrack.Drag(ToDesign(e.Location)))
			{
				ApplyHue(hueTrack.GetValue(), false);
			}
			if (saturationTrack.Drag(ToDesign(e.Location)))
			{
				ApplySaturation(saturationTrack.GetValue(), false);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			hueTrack.EndDrag();
			saturationTrack.EndDrag();
			// The non-short-circuit | makes sure TakeChanged runs on both tracks; with || the
			// saturation track's flag would be left set whenever the hue track had changed.
			if (hueTrack.TakeChanged() | saturationTrack.TakeChanged())
			{
				RaiseValueChanged();
			}
			base.OnMouseUp(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Unless focus arrives with the left button held, keyboard focus goes to the hue
			// track.
			if (MouseButtons != MouseButtons.Left)
			{
				hueTrack.Focus(this);
				saturationTrack.Unfocus();
			}
			// Same | pattern, so both repaint flags are taken.
			if (hueTrack.TakeRepaint() | saturationTrack.TakeRepaint())
			{
				Refresh();
			}
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			hueTrack.Unfocus();
			saturationTrack.Unfocus();
			if (hueTrack.TakeRepaint() | saturationTrack.TakeRepaint())
			{
				Refresh();
			}
			base.OnLostFocus(e);
		}

		private void ApplyHue(float value, bool notify)
		{
			SetValues(value, saturation, brightness, notify);
		}

		private void ApplySaturation(float value, bool notify)
		{
			SetValues(hue, value, brightness, notify);
		}

		public void SetValues(float newHue, float newSaturation, float newBrightness, bool notify)
		{
			// Zeroes the value whenever FloatValidator.IsNaNOrInfinity returns true for it.
			if (FloatValidator.IsNaNOrInfinity(newHue))
			{
				newHue = 0f;
			}
			if (FloatValidator.IsNaNOrInfinity(newSaturation))
			{
				newSaturation = 0f;
			}
			// Equal values skip the update, so repeated calls cause no repaint or event.
			if ((double)newHue != (double)hue || (double)newSaturation != (double)saturation || (double)newBrightness != (double)brightness)
			{
				hue = newHue;
				saturation = newSaturation;
				brightness = newBrightness;
				hueTrack.SetValue(newHue);
				saturationTrack.SetValue(saturation);
				Refresh();
				// notify travels in the event args; the mouse and single-value setters pass false.
				RaiseColorChanged(notify);
			}
		}

		public float GetHueValue()
		{
			return hue;
		}

		public void SetHueValue(float value)
		{
			ApplyHue(value, notify: false);
		}

		public float GetSaturationValue()
		{
			return saturation;
		}

		public void SetSaturationValue(float value)
		{
			ApplySaturation(value, notify: false);
		}

		public float GetBrightnessValue()
		{
			return brightness;
		}

		/// <summary>
		/// Synchronized locks on this instance while the handler is combined in.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddColorChanged(ColorChangedEventHandler handler)
		{
			colorChanged = (ColorChangedEventHandler)Delegate.Combine(colorChanged, handler);
		}

		protected void OnColorChanged(object sender, ColorChangedEventArgs e)
		{
			// The handler is copied to a local so a concurrent add cannot swap it between the null
			// check and the call.
			ColorChangedEventHandler @delegate = colorChanged;
			if (@delegate != null)
			{
				@delegate(sender, e);
			}
		}

		protected void RaiseColorChanged(bool notify)
		{
			OnColorChanged(this, new ColorChangedEventArgs(notify));
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddValueChanged(EventHandler handler)
		{
			valueChanged = (EventHandler)Delegate.Combine(valueChanged, handler);
		}

		protected void OnValueChanged(object sender, EventArgs e)
		{
			EventHandler eventHandler = valueChanged;
			if (eventHandler != null)
			{
				eventHandler(sender, e);
			}
		}

		protected void RaiseValueChanged()
		{
			OnValueChanged(this, EventArgs.Empty);
		}
	}
}
