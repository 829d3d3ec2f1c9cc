/*
 * Payload of a progress report: the float progress value, the status message current when the
 * report was made, and the caller's object.
 */
using System;
namespace App.Ui
{
	internal class ProgressData : EventArgs
	{
		public float Progress;

		public string Status;

		public object Payload;

		public ProgressData(float pProgress, string pStatus, object pPayload)
		{
			this.Progress = pProgress;
			this.Status = pStatus;
			this.Payload = pPayload;
		}
	}
}
