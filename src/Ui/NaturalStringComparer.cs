using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace App.Ui
{
	/// <summary>
	/// Orders strings the way Windows Explorer does, comparing digit runs as numbers so "file2"
	/// sorts before "file10".
	/// </summary>
	internal class NaturalStringComparer : IComparer
	{
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		private static extern int StrCmpLogicalW(string psz1, string psz2);

		int IComparer.Compare(object x, object y)
		{
			int result;
			// Nulls sort first: two nulls are equal, ~0 is -1 when only x is null.
			if (x == null)
			{
				int num = 0;
				if (y != null)
				{
					num = ~num;
				}
				result = num;
			}
			else if (y == null)
			{
				result = 1;
			}
			else
			{
				string text = x as string;
				string text2 = y as string;
				// Non-null values that are not strings throw rather than being compared.
				if (text == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "pX is not a String object.", 41, "XXXOLOnIblzoUtJbIqTegIVQtRgZJOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOsdURdbQaeVbYMwyyVqDgXLJhVQSAaPHYvQCRUyCxBQOFoTytdzlnMwMFGWqmysxgdmnjUyuBKVIJtyXHbbiejJMYaXBJOcdEOLOXXX");
				}
				if (text2 == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "pY is not a String object.", 46, "XXXOLOnIblzoUtJbIqTegIVQtRgZJOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOsdURdbQaeVbYMwyyVqDgXLJhVQSAaPHYvQCRUyCxBQOFoTytdzlnMwMFGWqmysxgdmnjUyuBKVIJtyXHbbiejJMYaXBJOcdEOLOXXX");
				}
				result = StrCmpLogicalW(text, text2);
			}
			return result;
		}

		public static void SortNaturally(List<string> list)
		{
			// Sorts a copy, then writes it back in place so callers holding the same list instance
			// see the new order.
			string[] array = list.ToArray();
			Array.Sort(array, new NaturalStringComparer());
			int num = 0;
			int num2 = list.Count - 1;
			int i = num;
			while (i <= num2)
			{
				list[i] = array[i];
				i++;
			}
		}
	}
}
