/*
 * Turns an enum type into a setting selected by name. Initialize reads the type once by reflection
 * into parallel arrays of tags (member names), values (their numbers) and descriptions
 * (DescriptionAttribute text), all indexed alike, and every lookup walks them linearly. The choice
 * is kept as a tag in selectedTag, and text serialization writes and reads that tag rather than
 * the number.
 */
using System;
using System.Runtime.InteropServices;
using OloLocalize;

namespace App.Ui
{
	internal abstract partial class EnumProperty : PropertyBase
	{
		public EnumProperty(string id, string label, Type type, int value, HistoryManager history) : base(id, label, history)
		{
			// If Initialize throws, the base is disposed before the exception propagates.
			bool initialized = false;
			try
			{
				Initialize(type, value);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void Initialize(Type type, int value)
		{
			enumType = type;
			string[] names = Enum.GetNames(type);
			tags = names;
			descriptions = new string[names.Length];
			values = new int[names.Length];
			int index = 0;
			if (0 < names.Length)
			{
				do
				{
					Enum field = (Enum)Enum.Parse(type, tags[index]);
					// Formatting with "d" yields the decimal number as text, which Convert.ToInt32
					// parses: a member declared as Foo = 3 gives "3", then 3.
					values[index] = Convert.ToInt32(Enum.Format(type, field, "d"));
					// GetDescription throws when a member has no Description or an empty one, so
					// every member must carry one or construction fails.
					descriptions[index] = GetDescription(field);
					index++;
				}
				while (index < tags.Length);
			}
			// This runs after the arrays are filled because GetTag searches values. A number that
			// matches no member throws here, and so does every number for an empty enum.
			selectedTag = GetTag(value);
		}

		private static string GetDescription(Enum field)
		{
			object[] customAttributes = field.GetType().GetField(field.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
			string result;
			if (customAttributes != null && customAttributes.Length > 0)
			{
				result = ((System.ComponentModel.DescriptionAttribute)customAttributes[0]).Description;
				if (string.IsNullOrEmpty(result))
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "An enum field Description Attribute is null or empty.", 116, "XXXOLOaIJwLwOCvvkSDAFDdoeGbqPcdGlsBzJnCHvupMaChqKNvWeimvyYbHQAhitdxqJYVUqqmOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOIAJPqxwHbZkOnlPkyqsHOlUPlhDmsqFXDwtjQKtaAEyYuIQPZYUPfSMxClaKMFsVxYIOxHAeQhQhqiWJSQyabPfUcHCJOLOXXX");
				}
			}
			else
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "An enum field is missing a Description Attribute.", 109, "XXXOLOaIJwLwOCvvkSDAFDdoeGbqPcdGlsBzJnCHvupMaChqKNvWeimvyYbHQAhitdxqJYVUqqmOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOIAJPqxwHbZkOnlPkyqsHOlUPlhDmsqFXDwtjQKtaAEyYuIQPZYUPfSMxClaKMFsVxYIOxHAeQhQhqiWJSQyabPfUcHCJOLOXXX");
			}
			return result;
		}

		public override string ToString()
		{
			for (int index = 0; index < tags.Length; index++)
			{
				if (tags[index] == selectedTag)
				{
					return descriptions[index];
				}
			}
			// Returns an empty string when selectedTag matches no tag, for example after ReadFrom
			// kept an unknown name.
			return "";
		}

		public virtual string SelectedTag
		{
			get
			{
				return selectedTag;
			}
			set
			{
				ValidateTag(value, false);
				if (selectedTag != value)
				{
					selectedTag = value;
					RaiseChanged();
				}
			}
		}

		public override void Visit(TextFileSerializer serializer)
		{
			// The depth is raised only around this one entry and restored right after, so the
			// caller's level is unchanged.
			serializer.NestingDepth++;
			serializer.WriteString(GetId(), selectedTag);
			serializer.NestingDepth--;
		}

		public override void ReadFrom(TextFileSerializer serializer, PropertyElement element)
		{
			string text = serializer.ReadString(element);
			// Quiet mode returns false instead of throwing, so the bad name can be handled here.
			if (!ValidateTag(text, true))
			{
				// A read-only serializer treats an unknown name as corruption; otherwise the
				// application is asked whether to go on.
				if (!serializer.Writable)
				{
					throw new CorruptedFileException(string.Format(OloLocalize.Translations.@_("The '{0}' file is corrupted."), serializer.GetFileName()), string.Format("An invalid '{0}' property was found in '{1}' file.", text, serializer.GetFileName()), 177, "XXXOLOaIJwLwOCvvkSDAFDdoeGbqPcdGlsBzJnCHvupMaChqKNvWeimvyYbHQAhitdxqJYVUqqmOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOgOiiALpIByLQdxgciOVFvBreQUSAjwPKtjNogQHUeWefgLAtwQxfNsQtnFgzgNeRiRCyyqerNnNtfljJXZJjwRfkQJnFDbuvYPTmCrJtYSjKKYeOQgOLOXXX");
				}
				if (!serializer.GetApplication().ConfirmContinueReading(serializer.GetFileName(), text))
				{
					throw new ReadCanceledException(string.Format(OloLocalize.Translations.@_("User canceled '{0}' file reading."), serializer.GetFileName()), string.Format("User cancel after the invalid '{0}' property was found in '{1}' file.", text, serializer.GetFileName()), 186, "XXXOLOaIJwLwOCvvkSDAFDdoeGbqPcdGlsBzJnCHvupMaChqKNvWeimvyYbHQAhitdxqJYVUqqmOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOgOiiALpIByLQdxgciOVFvBreQUSAjwPKtjNogQHUeWefgLAtwQxfNsQtnFgzgNeRiRCyyqerNnNtfljJXZJjwRfkQJnFDbuvYPTmCrJtYSjKKYeOQgOLOXXX");
				}
			}
			// Assigned directly, without validation or RaiseChanged, so a name the user chose to
			// keep is stored as read.
			selectedTag = text;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool TrySelectTag(string tag)
		{
			ValidateTag(tag, false);
			if (selectedTag != tag)
			{
				SelectedTag = tag;
			}
			// The result comes from NotifyOwner and reports whether the property has an owner, not
			// whether this call changed it.
			return NotifyOwner();
		}

		protected int GetValue(string tag)
		{
			// An unknown tag throws here, so the loop below always finds a match and returns the
			// number at the same index in values.
			ValidateTag(tag, false);
			for (int index = 0; index < tags.Length; index++)
			{
				if (tags[index] == tag)
				{
					return values[index];
				}
			}
			return -1;
		}

		/// <summary>
		/// The inverse of GetValue: the tag of the member whose number is value.
		/// </summary>
		protected string GetTag(int value)
		{
			// When several names share a number, the first in tags order wins.
			for (int index = 0; index < values.Length; index++)
			{
				if (values[index] == value)
				{
					return tags[index];
				}
			}
			throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Invalid enum field value.", 0, null, null, null);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		protected bool ValidateTag(string tag, [MarshalAs(UnmanagedType.U1)] bool quiet)
		{
			// The comparison is ordinal and case-sensitive. With quiet set, an unknown tag gives
			// false; otherwise it throws.
			for (int index = 0; index < tags.Length; index++)
			{
				if (tags[index] == tag)
				{
					return true;
				}
			}
			if (!quiet)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Invalid enum field Tag.", 282, "XXXOLOaIJwLwOCvvkSDAFDdoeGbqPcdGlsBzJnCHvupMaChqKNvWeimvyYbHQAhitdxqJYVUqqmOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOLzwQNhfBQhnURiAsoBtNoEDAuRLPsgnBCdgJrqIEbwbvsdaXrFFnwJiRAljZpeIOyqiRegIEvgMXNOLOXXX");
			}
			return false;
		}

		public string[] Tags
		{
			get
			{
				return tags;
			}
		}

		public string[] Descriptions
		{
			get
			{
				// Returns the array itself, not a copy, so writes through Descriptions, as
				// subclasses make, change what ToString shows.
				return descriptions;
			}
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Nothing of its own is released; both paths forward to the base with the same flag.
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		protected string selectedTag;

		protected Type enumType;

		protected string[] tags;

		/// <summary>
		/// values[i] is the number of the member named tags[i], and descriptions[i] is its label.
		/// </summary>
		protected int[] values;

		protected string[] descriptions;
	}
}
