using System;
using System.Drawing;
using App.Ui;

namespace App.Color
{
	/// <summary>
	/// A value track drawn by HsbColorPicker in its design units: a range, a value, a thumb that can
	/// be dragged, a focus state, and flags telling the owner to repaint or that the value was
	/// changed by dragging.
	/// </summary>
	internal abstract class SliderTrack
	{
		protected RectangleF bounds;

		protected float minimum;

		protected float maximum = 1f;

		protected float value;

		protected float thumbSize;

		protected bool focused;

		private bool dragging;

		protected bool repaint;

		private bool changed;

		protected SliderTrack(GainLevel gain)
		{
			thumbSize = 4f + 2f * (float)gain;
		}

		public void SetBounds(Rectangle area)
		{
			bounds = area;
		}

		public void SetMinimum(float min)
		{
			minimum = min;
		}

		public void SetMaximum(float max)
		{
			maximum = max;
		}

		public float GetValue()
		{
			return value;
		}

		public virtual void SetValue(float newValue)
		{
			value = Math.Max(minimum, Math.Min(maximum, newValue));
		}

		/// <summary>True once after the track's look changed.</summary>
		public bool TakeRepaint()
		{
			bool result = repaint;
			repaint = false;
			return result;
		}

		/// <summary>True once after the value was changed by dragging.</summary>
		public bool TakeChanged()
		{
			bool result = changed;
			changed = false;
			return result;
		}

		/// <summary>The mouse was released: dragging ends.</summary>
		public virtual void EndDrag()
		{
			dragging = false;
		}

		public virtual void Unfocus()
		{
			repaint |= focused;
			focused = false;
		}

		/// <summary>Starts dragging when the point is on the track; returns whether the value moved.</summary>
		public bool BeginDrag(PointF point)
		{
			dragging = HitTest(point);
			return Drag(point);
		}

		/// <summary>While dragging, moves the value to the point; returns whether it moved.</summary>
		public bool Drag(PointF point)
		{
			if (!dragging)
			{
				return false;
			}
			float old = value;
			SetValue(ValueAt(point));
			changed |= value != old;
			return value != old;
		}

		protected abstract bool HitTest(PointF point);

		protected abstract float ValueAt(PointF point);

		protected abstract PointF ThumbCenter();

		public virtual void Draw(Graphics graphics)
		{
			PointF center = ThumbCenter();
			RectangleF thumb = ThumbRectangle(center);
			using (Pen pen = new Pen(focused ? System.Drawing.Color.White : System.Drawing.Color.Black, 1f))
			{
				graphics.DrawRectangle(pen, thumb.X, thumb.Y, thumb.Width, thumb.Height);
			}
		}

		protected virtual RectangleF ThumbRectangle(PointF center)
		{
			return new RectangleF(center.X - thumbSize / 2f, center.Y - thumbSize / 2f, thumbSize, thumbSize);
		}

		protected float Fraction()
		{
			return maximum > minimum ? (value - minimum) / (maximum - minimum) : 0f;
		}
	}

	/// <summary>The hue ring: the value runs clockwise around the ellipse in its bounds, from the top.</summary>
	internal class HueTrack : SliderTrack
	{
		public HueTrack(GainLevel gain) : base(gain)
		{
		}

		public virtual void Focus(HsbColorPicker owner)
		{
			repaint |= !focused;
			focused = true;
		}

		private PointF Center()
		{
			return new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
		}

		protected override bool HitTest(PointF point)
		{
			PointF c = Center();
			double distance = Math.Sqrt((point.X - c.X) * (point.X - c.X) + (point.Y - c.Y) * (point.Y - c.Y));
			return Math.Abs(distance - bounds.Width / 2f) <= thumbSize * 2f;
		}

		protected override float ValueAt(PointF point)
		{
			PointF c = Center();
			double angle = Math.Atan2(point.X - c.X, c.Y - point.Y) / (2.0 * Math.PI);
			return minimum + (float)(angle - Math.Floor(angle)) * (maximum - minimum);
		}

		protected override PointF ThumbCenter()
		{
			PointF c = Center();
			double angle = Fraction() * 2.0 * Math.PI;
			return new PointF(c.X + (float)Math.Sin(angle) * bounds.Width / 2f, c.Y - (float)Math.Cos(angle) * bounds.Height / 2f);
		}
	}

	/// <summary>A straight track: the value runs from left to right along its bounds.</summary>
	internal class ValueTrack : SliderTrack
	{
		private float thumbHeight;

		public ValueTrack(GainLevel gain) : base(gain)
		{
			thumbHeight = thumbSize;
		}

		public void SetThumbHeight(float height)
		{
			thumbHeight = height;
		}

		protected override bool HitTest(PointF point)
		{
			float middle = bounds.Y + bounds.Height / 2f;
			return point.X >= bounds.Left - thumbSize && point.X <= bounds.Right + thumbSize && Math.Abs(point.Y - middle) <= thumbHeight / 2f;
		}

		protected override float ValueAt(PointF point)
		{
			float fraction = bounds.Width > 0f ? (point.X - bounds.X) / bounds.Width : 0f;
			return minimum + fraction * (maximum - minimum);
		}

		protected override PointF ThumbCenter()
		{
			return new PointF(bounds.X + Fraction() * bounds.Width, bounds.Y + bounds.Height / 2f);
		}

		protected override RectangleF ThumbRectangle(PointF center)
		{
			return new RectangleF(center.X - thumbSize / 2f, center.Y - thumbHeight / 2f, thumbSize, thumbHeight);
		}
	}
}
