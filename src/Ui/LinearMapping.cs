using System;
namespace App.Ui
{
	internal partial class LinearMapping : MappedRange
	{
		public LinearMapping(float x0, float y0, float x1, float y1) : base(x0, y0, x1, y1)
		{
		}
	}

	internal partial class SignedMapping : MappedRange
	{
		public SignedMapping(float x0, float y0, float x1, float y1) : base(x0, y0, x1, y1)
		{
			// Both y endpoints must be non-zero and of the same sign, so the mapped interval never
			// contains or touches zero.
			if (y0 == 0f)
			{
				throw new ArgumentNullError(OloLocalize.Translations.InternalError, "Argument pY0 cannot be null.", 347, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFdLWHycScLVGJCfgvsDbULggNQYtdKCyEfKfiGfeWZkquoxmVbLSNDMJyPGddDAGPzuQFlpGxIkHlfmSxqLTtrfzMFjPwkGzxbdKfpBcuHRcGjOLOXXX");
			}
			if (y1 == 0f)
			{
				throw new ArgumentNullError(OloLocalize.Translations.InternalError, "Argument pY1 cannot be null.", 352, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFdLWHycScLVGJCfgvsDbULggNQYtdKCyEfKfiGfeWZkquoxmVbLSNDMJyPGddDAGPzuQFlpGxIkHlfmSxqLTtrfzMFjPwkGzxbdKfpBcuHRcGjOLOXXX");
			}
			if (Math.Sign(y0) != Math.Sign(y1))
			{
				throw new ArgumentNullError(OloLocalize.Translations.InternalError, "Argument pY0 and pY1 must have the same sign.", 357, "XXXOLOGEvPZkYVMBcUmYsBKxGWQXfnXimpNNJZuPvlyFlmXdGrvANqOqwYppDqWDHdSULluOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOFdLWHycScLVGJCfgvsDbULggNQYtdKCyEfKfiGfeWZkquoxmVbLSNDMJyPGddDAGPzuQFlpGxIkHlfmSxqLTtrfzMFjPwkGzxbdKfpBcuHRcGjOLOXXX");
			}
		}
	}
}
