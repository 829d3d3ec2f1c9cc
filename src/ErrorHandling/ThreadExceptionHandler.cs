/*
 * Shows a crash dialog for an exception that escaped. It does this in two handlers whose
 * signatures match the thread-exception and unhandled-exception events, and both use Host for the
 * application name and for sending a report. The dialog shows details only when the exception is
 * an App.Ui.AppException, and answering Yes sends the exception through Host. OnThreadException
 * lets the application go on unless the dialog's exit box is checked, while OnUnhandledException
 * always ends it. An error while reporting shows a fixed fatal message and exits.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace App.ErrorHandling {
	class ThreadExceptionHandler
	{
		public App.Ui.ApplicationBase Host;

		public ThreadExceptionHandler(App.Ui.ApplicationBase host) {
			Host = host;
		}

		public void OnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			App.Ui.cUnhandledExceptionDialog dialog = null;

			try
			{
				App.Ui.AppException appException = null;

				try
				{
					// A failed cast is caught and leaves appException null, so the dialog shows no
					// details. A null exception casts to null without throwing.
					appException = (App.Ui.AppException)e.Exception;	// our exception
				}
				catch (InvalidCastException)
				{
				}

				if (appException == null)
				{
					dialog = new App.Ui.cUnhandledExceptionDialog(Host.GetAppName(), null, true);
				}
				else
				{
					dialog = new App.Ui.cUnhandledExceptionDialog(Host.GetAppName(), appException.GetDetails(), true);
				}

				if (dialog.ShowDialog() == DialogResult.Yes)
				{
					Host.SendExceptionReport(e.Exception);		// send the exception data
				}
			}
			catch (Exception)
			{   // give up if a nested error occurs
                try
                {
                    MessageBox.Show(OloLocalize.Translations.@_("An unrecoverable error has occured."), OloLocalize.Translations.@_("Fatal Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Application.Exit();
                }
			}

			// dialog stays null if creating it failed, and in that case the catch block has
			// already called Application.Exit.
			if (dialog != null && dialog.Exit_checkBox.Checked)
			{
				Application.Exit();
			}
		}

		public void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				App.Ui.AppException appException = null;

				try
				{
					appException = (App.Ui.AppException)e.ExceptionObject;
				}
				catch (InvalidCastException)
				{
				}

				App.Ui.cUnhandledExceptionDialog dialog;

				if (appException != null)
				{
					dialog = new App.Ui.cUnhandledExceptionDialog(Host.GetAppName(), appException.GetDetails(), false);
				}
				else
				{
					dialog = new App.Ui.cUnhandledExceptionDialog(Host.GetAppName(), null, false);
				}

				DialogResult result = dialog.ShowDialog();

				if (result == DialogResult.Yes)
				{
					// When ExceptionObject is not an Exception, the as cast gives null and null is
					// what gets sent.
					Host.SendExceptionReport(e.ExceptionObject as Exception);
				}
			}
			catch (Exception)
			{   // give up if a nested error occurs
                try
                {
                    MessageBox.Show(OloLocalize.Translations.@_("An unrecoverable error has occured."), OloLocalize.Translations.@_("Fatal Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Application.Exit();
                }
			}

			Application.Exit();
		}
	};
}
