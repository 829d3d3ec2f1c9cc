/*
 * Adds an output interval (start, end) to the input interval held by ValueRange, for the
 * subclasses' Evaluate and Map curves. The setters keep start and end unequal so that Map never
 * divides by zero.
 */
namespace App.Ui
{
	internal abstract class MappedRange : ValueRange
	{
		protected float start;

		protected float end;

		public abstract float Map(float value);

		public MappedRange(float x0, float y0, float x1, float y1) : base(x0, x1)
		{
			// Together with ValueRange's min <= max check, this makes x0 strictly less than x1.
			if ((double)x0 == (double)x1)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pX0 must be different from pX1.", 181, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOqDKahJNLNsTRymOBQbxSMItGJbuaWErdOxMMaOmwjyGaWSnISnFkOqPUOoLRTLhQMSLDSCcwpGUHAmugTJbwtPOLOXXX");
			}
			// Distinct y values keep the (end - start) divisor in Map non-zero.
			if ((double)y0 == (double)y1)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pY0 must be different from pY1.", 186, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOqDKahJNLNsTRymOBQbxSMItGJbuaWErdOxMMaOmwjyGaWSnISnFkOqPUOoLRTLhQMSLDSCcwpGUHAmugTJbwtPOLOXXX");
			}
			this.start = y0;
			this.end = y1;
		}

		public virtual float GetStart()
		{
			return this.start;
		}

		/// <summary>
		/// If the new start equals end, end is moved one unit up; for example, with end = 5,
		/// SetStart(5) makes end 6.
		/// </summary>
		public virtual void SetStart(float value)
		{
			this.start = value;
			if (this.end == (double)value)
			{
				this.end = value + 1f;
			}
		}

		public virtual float GetEnd()
		{
			return this.end;
		}

		/// <summary>
		/// If the new end equals start, start is moved one unit down, which keeps the two values
		/// distinct.
		/// </summary>
		public virtual void SetEnd(float value)
		{
			this.end = value;
			if ((double)value == this.start)
			{
				this.start = value - 1f;
			}
		}
	}
}
