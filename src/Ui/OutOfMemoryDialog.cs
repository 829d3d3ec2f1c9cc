namespace App.Ui
{
	/// <summary>
	/// Tells that an operation stopped because there was not enough memory.
	/// </summary>
	internal class OutOfMemoryDialog : cOloDialog
	{
		public OutOfMemoryDialog()
		{
			cMessageControl messageControl = new cMessageControl();
			messageControl.Message_Label.Text = OloLocalize.Translations._( "Not enough memory to complete operation.");
			SetContent( messageControl);
			SetIcon( DialogIcon.Value4);
			SetMessage( OloLocalize.Translations._( "Out of Memory:"));
			SetTitle( OloLocalize.Translations._( "Out of Memory"));
		}
	}
}
