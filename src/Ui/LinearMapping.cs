/*
 * Two curves through the points (x0, y0) and (x1, y1): LinearMapping is a straight line, and
 * SignedMapping is exponential, multiplying by the same ratio for each equal step in x. In both,
 * Evaluate maps x to a value and Map returns the x for a value. The base classes require x0 < x1
 * and y0 != y1, so neither denominator is zero.
 */
using System;
namespace App.Ui
{
	internal partial class LinearMapping : MappedRange
	{
		public LinearMapping(float x0, float y0, float x1, float y1) : base(x0, y0, x1, y1)
		{
		}

		/// <summary>The value at x: linear from (x0, y0) to (x1, y1).</summary>
		public override float Evaluate(float x)
		{
			// Worked example: for (0, 10) to (4, 30), Evaluate(1) = 10 + 1 * 20 / 4 = 15.
			return GetStart() + (x - GetMinimum()) * (GetEnd() - GetStart()) / (GetMaximum() - GetMinimum());
		}

		/// <summary>The x of a value (the inverse of Evaluate).</summary>
		public override float Map(float value)
		{
			// With the same points, Map(15) = 0 + 5 * 4 / 20 = 1, which brings Evaluate(1) back.
			return GetMinimum() + (value - GetStart()) * (GetMaximum() - GetMinimum()) / (GetEnd() - GetStart());
		}
	}

	internal partial class SignedMapping : MappedRange
	{
		public SignedMapping(float x0, float y0, float x1, float y1) : base(x0, y0, x1, y1)
		{
			// Both y values must be non-zero and have the same sign, because Evaluate and Map take
			// the power and logarithm of the ratio end / start, which must be positive.
			if (y0 == 0f)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pY0 cannot be null.", 347, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFdLWHycScLVGJCfgvsDbULggNQYtdKCyEfKfiGfeWZkquoxmVbLSNDMJyPGddDAGPzuQFlpGxIkHlfmSxqLTtrfzMFjPwkGzxbdKfpBcuHRcGjOLOXXX");
			}
			if (y1 == 0f)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pY1 cannot be null.", 352, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFdLWHycScLVGJCfgvsDbULggNQYtdKCyEfKfiGfeWZkquoxmVbLSNDMJyPGddDAGPzuQFlpGxIkHlfmSxqLTtrfzMFjPwkGzxbdKfpBcuHRcGjOLOXXX");
			}
			if (Math.Sign(y0) != Math.Sign(y1))
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "Argument pY0 and pY1 must have the same sign.", 357, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFdLWHycScLVGJCfgvsDbULggNQYtdKCyEfKfiGfeWZkquoxmVbLSNDMJyPGddDAGPzuQFlpGxIkHlfmSxqLTtrfzMFjPwkGzxbdKfpBcuHRcGjOLOXXX");
			}
		}

		/// <summary>The value at x: exponential from (x0, y0) to (x1, y1), even steps in ratio.</summary>
		public override float Evaluate(float x)
		{
			// Worked example: for (0, 1) to (2, 100), Evaluate(1) = 1 * 100^(1/2) = 10.
			return (float)(GetStart() * Math.Pow(GetEnd() / GetStart(), (x - GetMinimum()) / (GetMaximum() - GetMinimum())));
		}

		/// <summary>The x of a value (the inverse of Evaluate).</summary>
		public override float Map(float value)
		{
			// With the same points, Map(10) = 0 + 2 * ln 10 / ln 100 = 1. A value whose sign
			// differs from start makes Math.Log return NaN.
			return (float)(GetMinimum() + (GetMaximum() - GetMinimum()) * Math.Log(value / GetStart()) / Math.Log(GetEnd() / GetStart()));
		}
	}
}
