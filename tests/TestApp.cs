using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using App.Presets;
using App.Ui;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: App.Tests.NoModalDialog]

namespace App.Tests
{
	/// <summary>
	/// The one program instance the tests share, started as Main starts it: MainApplication.Run
	/// creates the main form, and showing the form runs its Load and Shown handlers (the licence
	/// check among them) without a message loop of its own. The tests run with a fresh HOME (see
	/// README), so their data directory and documents start empty.
	/// </summary>
	internal static class TestApp
	{
		private static MainApplication app;

		public static MainApplication Start()
		{
			if (app == null)
			{
				app = MainApplication.GetInstance();
				app.Run(new string[0]);
				// The getting-started dialog is modal; the tests tick its "do not show again" box.
				app.GetPreferences().SetHideGettingStarted(true);
				app.SavePreferences();
				Form form = ApplicationBase.GetMainForm();
				form.Show();
				Application.DoEvents();
			}
			return app;
		}

		/// <summary>A private field of the object (or of one of its base classes).</summary>
		public static T Get<T>(object target, string field)
		{
			for (Type type = target.GetType(); ; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
				if (info != null)
					return (T)info.GetValue(target);
			}
		}

		/// <summary>Drops the loaded preferences and recent files, so the next use reads their files as a new start does.</summary>
		public static void Forget()
		{
			typeof(MainApplication).GetField("preferences", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Start(), null);
			typeof(ApplicationBase).GetField("recentFiles", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Start(), null);
			typeof(ApplicationBase).GetField("recentFilesConfig", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Start(), null);
		}

		/// <summary>
		/// Closes the project an earlier test left open in the Edit room, without the unsaved-changes
		/// question: binding another project asks it when the copy is licensed, and a modal question
		/// would stop the run.
		/// </summary>
		public static void CloseProject()
		{
			EditRoom room = Start().editRoomView;
			if (room != null && Get<ImageDocument>(room, "currentModule") != null)
			{
				room.CloseModule(true);
			}
		}

		/// <summary>Pumps messages until done (at most 20 s); returns done.</summary>
		public static bool Pump(Func<bool> done)
		{
			for (int i = 0; i < 800 && !done(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(25);
			}
			return done();
		}

		/// <summary>Pumps messages until the base level has read its sources (or failed).</summary>
		public static void Load(ImagePyramid level)
		{
			level.InvalidateBaseLevel();
			Pump(() => !level.GetSize(0).IsEmpty || level.GetState(0) == LevelState.Value3);
		}

		public static string NewFolder()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "apptest-" + Guid.NewGuid().ToString("N"))).FullName;
		}

		/// <summary>A 48x32 JPEG of one colour; with exposure time 1/den s and f/8 in an Exif block when den is not 0.</summary>
		public static string Jpeg(string path, System.Drawing.Color color, uint den)
		{
			MemoryStream jpeg = new MemoryStream();
			using (Bitmap bitmap = new Bitmap(48, 32))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(color);
				bitmap.Save(jpeg, ImageFormat.Jpeg);
			}
			byte[] image = jpeg.ToArray();
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				w.Write(image, 0, 2);
				if (den != 0)
				{
					w.Write(new byte[] { 0xFF, 0xE1, 0, 80 });
					w.Write(Encoding.ASCII.GetBytes("Exif\0\0II*\0"));
					// IFD0 at 8 points to the Exif IFD at 26; its two rationals are at 56 and 64.
					w.Write(8u);
					w.Write((ushort)1); w.Write((ushort)0x8769); w.Write((ushort)4); w.Write(1u); w.Write(26u); w.Write(0u);
					w.Write((ushort)2); w.Write((ushort)0x829A); w.Write((ushort)5); w.Write(1u); w.Write(56u);
					w.Write((ushort)0x829D); w.Write((ushort)5); w.Write(1u); w.Write(64u); w.Write(0u);
					w.Write(1u); w.Write(den); w.Write(8u); w.Write(1u);
				}
				w.Write(image, 2, image.Length - 2);
			}
			return path;
		}

		/// <summary>The file opened as the Browse room opens it.</summary>
		public static ImageFile Open(string path)
		{
			ImageFile file = Start().CreateImageFile(path);
			FileErrorInfo info = null;
			file.OpenFile(true, ErrorHandlingMode.Value1, ref info);
			return file;
		}

		/// <summary>The files opened as the Browse room opens them, as the items of a selection.</summary>
		public static List<ImageItem> OpenItems(params string[] paths)
		{
			return new List<string>(paths).ConvertAll(path => new ImageItem(Open(path)));
		}

		/// <summary>The selection the Browse room hands to the project constructors.</summary>
		public static ImageSelection Selection(params string[] paths)
		{
			ImageSelection selection = new ImageSelection(new ChangeNotifier());
			selection.AddImages(OpenItems(paths));
			return selection;
		}
	}

	/// <summary>
	/// A modal dialog would stop the run: while a test pumps messages, a timer closes any modal
	/// dialog that opens, and the test fails naming it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class NoModalDialogAttribute : BeforeAfterTestAttribute
	{
		private static Timer watchdog;
		private static string opened;

		public override void Before(MethodInfo test)
		{
			opened = null;
			if (watchdog == null)
			{
				watchdog = new Timer { Interval = 500 };
				watchdog.Tick += (sender, e) =>
				{
					foreach (Form form in Application.OpenForms)
						if (form.Modal)
						{
							opened = form.GetType().Name + " '" + form.Text + "'";
							form.Close();
							return;
						}
				};
				watchdog.Start();
			}
		}

		/// <summary>The modal dialog that the test expected and the watchdog closed, or null; the test does not fail for it.</summary>
		public static string TakeOpened()
		{
			string dialog = opened;
			opened = null;
			return dialog;
		}

		public override void After(MethodInfo test)
		{
			if (opened != null)
				throw new XunitException("A modal dialog opened: " + opened);
		}
	}
}
