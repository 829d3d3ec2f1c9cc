using System.Diagnostics;

namespace App.Ui
{
	/// <summary>
	/// Measures elapsed time in milliseconds (autosave interval, double clicks, load times).
	/// </summary>
	internal class ElapsedTimer
	{
		private Stopwatch stopwatch = new Stopwatch();

		public void Start()
		{
			stopwatch.Start();
		}

		public void Stop()
		{
			stopwatch.Stop();
		}

		/// <summary>
		/// Stops the timer and sets the elapsed time back to 0.
		/// </summary>
		public void Reset()
		{
			stopwatch.Reset();
		}

		public long GetElapsedMilliseconds()
		{
			return stopwatch.ElapsedMilliseconds;
		}
	}
}
