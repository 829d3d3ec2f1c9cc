/*
 * Input interval [minimum, maximum] that subclasses evaluate over.
 */
namespace App.Ui
{
	internal abstract class ValueRange
	{
		private float minimum;

		private float maximum;

		public abstract float Evaluate(float x);

		public ValueRange(float min, float max)
		{
			// min equal to max is allowed here; MappedRange rejects that case.
			if ((double)min > (double)max)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pXMin must be less or equal to pXMax.", 51, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFCvnJuJBTCzUxiXVxRFwPpbROniEKCkBHFnPfrgTakidzfvoqMYmOLOXXX");
			}
			this.minimum = min;
			this.maximum = max;
		}

		/// <summary>
		/// Without arguments, the range spans every finite float.
		/// </summary>
		public ValueRange()
		{
			this.minimum = float.MinValue;
			this.maximum = float.MaxValue;
		}

		public virtual float GetMinimum()
		{
			return this.minimum;
		}

		public virtual float GetMaximum()
		{
			return this.maximum;
		}
	}
}
