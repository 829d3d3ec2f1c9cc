namespace App.Ui
{
	/// <summary>
	/// One block of the text file format as read from disk: the raw text "id { ... }" of a
	/// property. TextFileSerializer reads its ID, value and child blocks.
	/// </summary>
	internal class PropertyElement
	{
		public string sData;

		public PropertyElement(string text)
		{
			sData = text;
		}
	}
}
