/*
 * Sorts strings the way Windows Explorer does by calling shlwapi's StrCmpLogicalW, which compares
 * runs of digits by numeric value, so "file2" sorts before "file10". Nulls sort before all
 * strings. Any other non-null type throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace App.Ui
{
	internal class NaturalStringComparer : IComparer
	{
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		private static extern int StrCmpLogicalW(string psz1, string psz2);

		int IComparer.Compare(object x, object y)
		{
			int result;
			// Two nulls compare equal (0). A null against a string gives ~0, which is -1, so the
			// null sorts first.
			if (x == null)
			{
				int order = 0;
				if (y != null)
				{
					order = ~order;
				}
				result = order;
			}
			else if (y == null)
			{
				result = 1;
			}
			else
			{
				string xText = x as string;
				string yText = y as string;
				if (xText == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "pX is not a String object.", 41, "XXXOLOnIblzoUtJbIqTegIVQtRgZJOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOsdURdbQaeVbYMwyyVqDgXLJhVQSAaPHYvQCRUyCxBQOFoTytdzlnMwMFGWqmysxgdmnjUyuBKVIJtyXHbbiejJMYaXBJOcdEOLOXXX");
				}
				if (yText == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "pY is not a String object.", 46, "XXXOLOnIblzoUtJbIqTegIVQtRgZJOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOsdURdbQaeVbYMwyyVqDgXLJhVQSAaPHYvQCRUyCxBQOFoTytdzlnMwMFGWqmysxgdmnjUyuBKVIJtyXHbbiejJMYaXBJOcdEOLOXXX");
				}
				result = StrCmpLogicalW(xText, yText);
			}
			return result;
		}

		/// <summary>
		/// Sorts a copy, then writes the result back element by element, so callers that hold this
		/// list instance see the sorted order.
		/// </summary>
		public static void SortNaturally(List<string> list)
		{
			string[] sorted = list.ToArray();
			Array.Sort(sorted, new NaturalStringComparer());
			int last = list.Count - 1;
			int i = 0;
			while (i <= last)
			{
				list[i] = sorted[i];
				i++;
			}
		}
	}
}
