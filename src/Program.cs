using System;
using System.Windows.Forms;

namespace App
{
	internal static class Program
	{
		[STAThread]
		private static void Main( string[] args)
		{
			App.Presets.MainApplication.GetInstance().Run( args);
			Application.Run( App.Ui.ApplicationBase.GetMainForm());
		}
	}
}
