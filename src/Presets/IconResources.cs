/*
 * Loads the icon stored under the resource name "PhotoEngine" in this class's resources through a
 * ComponentResourceManager, and casts the result to Icon.
 */
using App.Color;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;

namespace App.Presets
{
	internal class IconResources
	{
		public static Icon LoadIcon()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(IconResources));
			return (Icon)componentResourceManager.GetObject("PhotoEngine");
		}
	}
}
