using System;
using App.Ui;
using Xunit;

namespace App.Tests
{
	public class InfrastructureTests
	{
		[Fact]
		public void ReportOfAnAppExceptionNamesItsSiteAndInnerError()
		{
			var inner = new CorruptedFileException("Bad file", "The header is too short.", 12, "XXXOLOfileOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOfuncOLOXXX");
			var error = new InvalidOperationError(OloLocalize.Translations.InternalError, "Reading failed.", inner, 34, "XXXOLOouterOLOXXX", "Thu Jul 25 10:00:00 2019", "XXXOLOouterfuncOLOXXX");
			string report = error.GetDetails();
			Assert.Contains("Reading failed.", report);
			Assert.Contains("XXXOLOouterOLOXXX(34), Thu Jul 25 10:00:00 2019", report);
			Assert.Contains("Inner Exception Report", report);
			Assert.Contains("XXXOLOfileOLOXXX(12)", report);
		}

		[Fact]
		public void DelayedStartStoppedAfterAnEarlierRunDoesNotRunBesideTheNextStart()
		{
			int runs = 0;
			DelayedWorker worker = new DelayedWorker();
			worker.WorkHandler = (w, state) => System.Threading.Interlocked.Increment(ref runs);
			worker.Start(null, 0);
			worker.Stop();
			worker.Start(null, 200);
			worker.Stop();
			worker.Start(null, 200);
			TestApp.Pump(() => runs >= 2);
			System.Threading.Thread.Sleep(600);
			Assert.Equal(2, runs);
		}
	}
}
