/*
 * Holds single typed values (int, float, bool, string, date, bitmap and file path) as properties,
 * and defines undoable commands that change a HistoryManager. Each value class stores its value
 * and calls RaiseChanged from its setters only when the new value differs from the stored one. It
 * copies itself through Clone, and it takes another property's value through UpdateFrom after
 * checking that the IDs and then the types match. Saving goes through Visit, which writes one
 * entry under the property's ID one nesting level deeper, and loading goes through ReadFrom, which
 * reads that entry back from a PropertyElement. The commands capture a Clone of the history in
 * CanExecute, change the history in Execute and put the whole snapshot back in Undo, so CanExecute
 * has to run before Undo.
 */
using OloLocalize;
using Serial;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Management;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Ui
{
	/// <summary>
	/// Stores one int with change notification; mCurrent is the live value that every setter,
	/// UpdateFrom and ReadFrom work on.
	/// </summary>
	internal class IntProperty : PropertyBase
	{
		private int mCurrent;

		/// <summary>
		/// Set together with mCurrent in the constructor; none of the setters, UpdateFrom or
		/// ReadFrom below write it.
		/// </summary>
		private int mInitial;

		public IntProperty(string pID, string pUIName, int pInitialValue, HistoryManager pHistory) : base(pID, pUIName, pHistory)
		{
			// constructed stays false only if an assignment throws. In that case the partly built
			// object is disposed before the exception leaves the constructor. The same pattern is
			// used in every constructor below.
			checked
			{
				bool constructed = false;
				try
				{
					mCurrent = pInitialValue;
					mInitial = pInitialValue;
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						Dispose(disposing: true);
					}
				}
			}
		}

		/// <summary>
		/// Builds the property without a UI name; otherwise identical to the constructor above,
		/// including the cleanup pattern.
		/// </summary>
		public IntProperty(string pID, int pInitialValue, HistoryManager pHistory) : base(pID, pHistory)
		{
			checked
			{
				bool constructed = false;
				try
				{
					mCurrent = pInitialValue;
					mInitial = pInitialValue;
					constructed = true;
				}
				finally
				{
					if (!constructed)
					{
						Dispose(disposing: true);
					}
				}
			}
		}

		/// <summary>
		/// The copy gets this object's current value as both its current and its initial value, and
		/// null is passed for the history. Example: a property built with 5 and later set to 9
		/// clones to one whose mCurrent and mInitial are both 9.
		/// </summary>
		public override AbstractProperty Clone()
		{
			return new IntProperty(GetId(), GetLabel(), mCurrent, null);
		}

		/// <summary>
		/// The ID check comes before the type check, so a property with another ID fails with the
		/// ID message even if its type is right, and only a matching ID reaches the type message.
		/// </summary>
		public override void UpdateFrom(AbstractProperty pFrom)
		{
			checked
			{
				if (GetId() != pFrom.GetId())
				{
					throw new ArgumentError(Translations.InternalError, $"The ID '{pFrom.GetId()}' of the parameter pFrom should be equal to '{GetId()}'", 278, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLORrAMJMnYsXDQGmpXwkEFmhshUPjHcRCnFlQUuNrIgjfCPgCuGnOdOZBbnuskINCBXryiXPCqLBJcUeshlTtWnThRPvKEWOLOXXX");
				}
				IntProperty source = pFrom as IntProperty;
				if (source == null)
				{
					throw new ArgumentError(Translations.InternalError, "Argument type is wrong. The parameter pFrom should be of the cLongProperty^ type", 286, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLORrAMJMnYsXDQGmpXwkEFmhshUPjHcRCnFlQUuNrIgjfCPgCuGnOdOZBbnuskINCBXryiXPCqLBJcUeshlTtWnThRPvKEWOLOXXX");
				}
				int value = source.mCurrent;
				// RaiseChanged runs only on a real change, so restoring an identical value leaves the
				// property untouched.
				if (mCurrent != value)
				{
					mCurrent = value;
					RaiseChanged();
				}
			}
		}

		public override string ToString()
		{
			return mCurrent.ToString();
		}

		/// <summary>
		/// NestingDepth is raised by one around the write, so the entry lands one level below the
		/// caller's level, and the depth is back to its old value once WriteInt returns. The
		/// checked block turns an overflow of the increment into an OverflowException instead of
		/// wrapping.
		/// </summary>
		public override void Visit(TextFileSerializer pFile)
		{
			checked
			{
				pFile.NestingDepth++;
				pFile.WriteInt(GetId(), mCurrent);
				pFile.NestingDepth--;
			}
		}

		public override void ReadFrom(TextFileSerializer pFile, PropertyElement pPacket)
		{
			// The loaded value is compared first, so reading back the value the property already
			// holds does not call RaiseChanged.
			int value = pFile.ReadInt(pPacket);
			if (this.mCurrent != value)
			{
				this.mCurrent = value;
				RaiseChanged();
			}
		}

		[SpecialName]
		public int GetIntValue()
		{
			return mCurrent;
		}

		/// <summary>
		/// Same compare-then-notify rule as UpdateFrom and ReadFrom: setting 7 when 7 is stored
		/// does nothing, while setting 8 stores it and calls RaiseChanged once.
		/// </summary>
		[SpecialName]
		public void SetIntValue(int pNewValue)
		{
			checked
			{
				if (mCurrent != pNewValue)
				{
					mCurrent = pNewValue;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Nothing of its own is released here; both branches forward the disposing flag unchanged
		/// to the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}
	}
	/// <summary>
	/// Stores one float with change notification. Unlike IntProperty, it can go back to its
	/// constructor value through ResetFloatValue and can report to its owner through the Try
	/// setter.
	/// </summary>
	internal class FloatProperty : PropertyBase
	{
		private float mCurrent;

		/// <summary>
		/// Read only by ResetFloatValue; no setter, UpdateFrom or ReadFrom writes it.
		/// </summary>
		private float mInitial;

		public FloatProperty(string pID, string pUIName, float pInitialValue, HistoryManager pHistory) : base(pID, pUIName, pHistory)
		{
			bool constructed = false;
			try
			{
				mCurrent = pInitialValue;
				mInitial = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public FloatProperty(string pID, float pInitialValue, HistoryManager pHistory) : base(pID, pHistory)
		{
			bool constructed = false;
			try
			{
				mCurrent = pInitialValue;
				mInitial = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		/// <summary>
		/// The copy's initial value is this object's current value, so ResetFloatValue on the copy
		/// returns to the value at cloning time, not to this object's own mInitial.
		/// </summary>
		public override AbstractProperty Clone()
		{
			return new FloatProperty(GetId(), GetLabel(), mCurrent, null);
		}

		public override void UpdateFrom(AbstractProperty pFrom)
		{
			checked
			{
				if (GetId() != pFrom.GetId())
				{
					throw new ArgumentError(Translations.InternalError, $"The ID '{pFrom.GetId()}' of the parameter pFrom should be equal to '{GetId()}'", 505, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOPJbhQalNvrmLEdGnJpwhPxlCQJivhTccHnBhtaEQLGkZhUAltrIBotIiuRuinaPTrCaiTcDxMUVkytiSxMlELhOPZRlPOsOLOXXX");
				}
				FloatProperty source = pFrom as FloatProperty;
				if (source == null)
				{
					throw new ArgumentError(Translations.InternalError, "Argument type is wrong. The parameter pFrom should be of the cFloatProperty^ type", 513, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOPJbhQalNvrmLEdGnJpwhPxlCQJivhTccHnBhtaEQLGkZhUAltrIBotIiuRuinaPTrCaiTcDxMUVkytiSxMlELhOPZRlPOsOLOXXX");
				}
				float value = source.mCurrent;
				// Float inequality treats NaN as unequal to itself, so updating from a source that
				// holds NaN calls RaiseChanged every time, even when NaN is already stored. The
				// same holds for ReadFrom and both setters.
				if (mCurrent != value)
				{
					mCurrent = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Display text with two decimals in the current culture, e.g. 3.14159 becomes 3.14 (or
		/// 3,14 where the comma is the decimal separator). Visit saves through WriteFloat and does
		/// not use this string.
		/// </summary>
		public override string ToString()
		{
			return mCurrent.ToString("F2");
		}

		public override void Visit(TextFileSerializer pFile)
		{
			checked
			{
				pFile.NestingDepth++;
				pFile.WriteFloat(GetId(), mCurrent);
				pFile.NestingDepth--;
			}
		}

		public override void ReadFrom(TextFileSerializer pFile, PropertyElement pPacket)
		{
			float value = pFile.ReadFloat(pPacket);
			if (this.mCurrent != value)
			{
				this.mCurrent = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Stores the value in the same way as SetFloatValue and then returns whatever NotifyOwner
		/// returns; NotifyOwner is called even when the value did not change. Widening float to
		/// double is exact, so the second comparison always agrees with the first.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public bool TrySetFloatValue(float pNewValue)
		{
			float current = mCurrent;
			if (current != pNewValue && (double)current != (double)pNewValue)
			{
				mCurrent = pNewValue;
				RaiseChanged();
			}
			return NotifyOwner();
		}

		public virtual void ResetFloatValue()
		{
			// This restores the value given at construction. It goes through TrySetFloatValue, so
			// RaiseChanged runs only if the value actually differs.
			TrySetFloatValue(mInitial);
		}

		[SpecialName]
		public float GetFloatValue()
		{
			return mCurrent;
		}

		/// <summary>
		/// Unlike TrySetFloatValue, this does not call NotifyOwner and returns nothing.
		/// </summary>
		[SpecialName]
		public void SetFloatValue(float pNewValue)
		{
			if (mCurrent != pNewValue)
			{
				mCurrent = pNewValue;
				RaiseChanged();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}
	}
	/// <summary>
	/// Stores one bool with change notification. It has the same Try setter as FloatProperty but no
	/// reset, since mInitial is only written in the constructors.
	/// </summary>
	internal class BoolProperty : PropertyBase
	{
		private bool mCurrent;

		private bool mInitial;

		public BoolProperty(string pID, string pUIName, bool pInitialValue, HistoryManager pHistory) : base(pID, pUIName, pHistory)
		{
			bool constructed = false;
			try
			{
				mCurrent = pInitialValue;
				mInitial = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public BoolProperty(string pID, bool pInitialValue, HistoryManager pHistory) : base(pID, pHistory)
		{
			bool constructed = false;
			try
			{
				mCurrent = pInitialValue;
				mInitial = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public override AbstractProperty Clone()
		{
			return new BoolProperty(GetId(), GetLabel(), mCurrent, null);
		}

		public override void UpdateFrom(AbstractProperty pFrom)
		{
			checked
			{
				if (GetId() != pFrom.GetId())
				{
					throw new ArgumentError(Translations.InternalError, $"The ID '{pFrom.GetId()}' of the parameter pFrom should be equal to '{GetId()}'", 741, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOjRgjqRlAUKFsPKHtcgupMEgtsaQHkVHedDSEcFkpslTdBYOQBWQdOmWJQBQhqjjIUDaOJlwxISdtcjlEczbMZwyDOwqIaOLOXXX");
				}
				BoolProperty source = pFrom as BoolProperty;
				if (source == null)
				{
					throw new ArgumentError(Translations.InternalError, "Argument type is wrong. The parameter pFrom should be of the cBoolProperty^ type", 749, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOjRgjqRlAUKFsPKHtcgupMEgtsaQHkVHedDSEcFkpslTdBYOQBWQdOmWJQBQhqjjIUDaOJlwxISdtcjlEczbMZwyDOwqIaOLOXXX");
				}
				bool value = source.mCurrent;
				if (mCurrent != value)
				{
					mCurrent = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Uses bool.ToString, which gives True or False.
		/// </summary>
		public override string ToString()
		{
			return mCurrent.ToString();
		}

		public override void Visit(TextFileSerializer pFile)
		{
			checked
			{
				pFile.NestingDepth++;
				pFile.WriteBool(GetId(), mCurrent);
				pFile.NestingDepth--;
			}
		}

		public override void ReadFrom(TextFileSerializer pFile, PropertyElement pPacket)
		{
			bool value = pFile.ReadBool(pPacket);
			if (this.mCurrent != value)
			{
				this.mCurrent = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Same as TrySetFloatValue: the stored value changes only if it differs, and NotifyOwner's
		/// result is returned in both cases.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		public bool TrySetBoolValue(bool pNewValue)
		{
			if (mCurrent != pNewValue)
			{
				mCurrent = pNewValue;
				RaiseChanged();
			}
			return NotifyOwner();
		}

		[SpecialName]
		[return: MarshalAs(UnmanagedType.I1)]
		public bool GetBoolValue()
		{
			return mCurrent;
		}

		/// <summary>
		/// Plain setter without NotifyOwner; a real change still calls RaiseChanged.
		/// </summary>
		[SpecialName]
		public void SetBoolValue(bool pNewValue)
		{
			if (mCurrent != pNewValue)
			{
				mCurrent = pNewValue;
				RaiseChanged();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}
	}
	/// <summary>
	/// Ties a BoolProperty to the control passed to the constructor; the binding itself is done by
	/// Bind in the base class.
	/// </summary>
	internal class BoolPropertyEditor : BoundPropertyBase
	{
		/// <summary>
		/// Hard cast of the bound property, so if something other than a BoolProperty was bound
		/// through the base class, this throws InvalidCastException.
		/// </summary>
		[SpecialName]
		public BoolProperty GetBoolProperty()
		{
			return (BoolProperty)boundProperty;
		}

		/// <summary>
		/// Accepting only BoolProperty here keeps the cast in GetBoolProperty valid for properties
		/// bound through this method.
		/// </summary>
		public void AttachBoolProperty(BoolProperty prop)
		{
			Bind(prop);
		}

		public BoolPropertyEditor(Control pCheckBox) : base(pCheckBox)
		{
		}
	}
	/// <summary>
	/// Stores one string with change notification. mCurrent is protected and the get/set pair is
	/// virtual, so subclasses can change how the text is read and applied.
	/// </summary>
	internal class StringProperty : PropertyBase
	{
		protected string mCurrent;

		public StringProperty(string pID, string pUIName, string pInitialValue, HistoryManager pHistory) : base(pID, pUIName, pHistory)
		{
			bool constructed = false;
			try
			{
				mCurrent = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public StringProperty(string pID, string pInitialValue, HistoryManager pHistory) : base(pID, pHistory)
		{
			bool constructed = false;
			try
			{
				mCurrent = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public override AbstractProperty Clone()
		{
			return new StringProperty(GetId(), GetLabel(), mCurrent, null);
		}

		public override void UpdateFrom(AbstractProperty pFrom)
		{
			if (GetId() != pFrom.GetId())
			{
				throw new ArgumentError(Translations.InternalError, $"The ID '{pFrom.GetId()}' of the parameter pFrom should be equal to '{GetId()}'", 973, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOnauktKaVDTVxmeKydKWMldovUFObffyNBQAoCgJEFAPzfKlaFgvTDWqPzjCoWiaRlEHHOnwYaiIyOwgqTyLdCgxQeTfPqGpOLOXXX");
			}
			StringProperty source = pFrom as StringProperty;
			if (source == null)
			{
				throw new ArgumentError(Translations.InternalError, "Argument type is wrong. The parameter pFrom should be of the cStringProperty^ type", 981, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOnauktKaVDTVxmeKydKWMldovUFObffyNBQAoCgJEFAPzfKlaFgvTDWqPzjCoWiaRlEHHOnwYaiIyOwgqTyLdCgxQeTfPqGpOLOXXX");
			}
			// Unlike IntProperty, this goes through the virtual SetStringValue, so a subclass
			// override decides how the copied text is applied and whether RaiseChanged runs.
			SetStringValue(source.mCurrent);
		}

		/// <summary>
		/// Wraps the text in double quotes for display. A null value gives two quotes with nothing
		/// between them, because string concatenation treats null as empty.
		/// </summary>
		public override string ToString()
		{
			return "\"" + mCurrent + "\"";
		}

		public override void Visit(TextFileSerializer pFile)
		{
			checked
			{
				pFile.NestingDepth++;
				pFile.WriteString(GetId(), mCurrent);
				pFile.NestingDepth--;
			}
		}

		public override void ReadFrom(TextFileSerializer pFile, PropertyElement pPacket)
		{
			// The loaded text replaces the value directly, without a comparison and without RaiseChanged.
			mCurrent = pFile.ReadString(pPacket);
		}

		[SpecialName]
		public virtual string GetStringValue()
		{
			return mCurrent;
		}

		[SpecialName]
		public virtual void SetStringValue(string pNewValue)
		{
			if (mCurrent != pNewValue)
			{
				mCurrent = pNewValue;
				RaiseChanged();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}
	}
	/// <summary>
	/// Stores one DateTime with change notification. It has only the constructor without a UI name,
	/// and Clone matches that by passing no label.
	/// </summary>
	internal class DateTimeProperty : PropertyBase
	{
		private System.DateTime mCurrent;

		public DateTimeProperty(string pID, System.DateTime pInitialValue, HistoryManager pHistory) : base(pID, pHistory)
		{
			bool constructed = false;
			try
			{
				mCurrent = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public override AbstractProperty Clone()
		{
			return new DateTimeProperty(GetId(), mCurrent, null);
		}

		public override void UpdateFrom(AbstractProperty pFrom)
		{
			if (GetId() != pFrom.GetId())
			{
				throw new ArgumentError(Translations.InternalError, $"The ID '{pFrom.GetId()}' of the parameter pFrom should be equal to '{GetId()}'", 1163, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOyqumJJxjAFFecpPMTzbsDikfWEHoPHkELwcFfuJoFDqKQWuERjKFETOwuYxYHchpgBPnwiDhbURcQVAhUKvphppFsLjAPkweIOLOXXX");
			}
			DateTimeProperty source = pFrom as DateTimeProperty;
			if (source == null)
			{
				throw new ArgumentError(Translations.InternalError, "Argument type is wrong. The parameter pFrom should be of the cDateTimeProperty^ type", 1171, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOyqumJJxjAFFecpPMTzbsDikfWEHoPHkELwcFfuJoFDqKQWuERjKFETOwuYxYHchpgBPnwiDhbURcQVAhUKvphppFsLjAPkweIOLOXXX");
			}
			SetDateTimeValue(source.mCurrent);
		}

		/// <summary>
		/// Uses DateTime.ToString, so the text follows the current culture's date and time format;
		/// Visit saves through WriteDate instead.
		/// </summary>
		public override string ToString()
		{
			return mCurrent.ToString();
		}

		public override void Visit(TextFileSerializer pFile)
		{
			checked
			{
				pFile.NestingDepth++;
				pFile.WriteDate(GetId(), mCurrent);
				pFile.NestingDepth--;
			}
		}

		public override void ReadFrom(TextFileSerializer pFile, PropertyElement pPacket)
		{
			System.DateTime value = pFile.ReadDate(pPacket);
			// The loaded date replaces the value directly, without a comparison and without RaiseChanged.
			this.mCurrent = value;
		}

		[SpecialName]
		public System.DateTime GetDateTimeValue()
		{
			return mCurrent;
		}

		[SpecialName]
		public void SetDateTimeValue(System.DateTime pNewValue)
		{
			// DateTime equality compares ticks only and ignores Kind, so replacing a local time
			// with a UTC time of the same ticks is not seen as a change and calls nothing.
			if (mCurrent != pNewValue)
			{
				mCurrent = pNewValue;
				RaiseChanged();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}
	}
	/// <summary>
	/// Holds a reference to a Bitmap, which Visit saves with WriteBitmap and ReadFrom loads with
	/// ReadBitmap.
	/// </summary>
	internal class ThumbnailProperty : PropertyBase
	{
		private Bitmap mCurrent;

		public ThumbnailProperty(string pID, Bitmap pInitialValue, HistoryManager pHistory) : base(pID, pHistory)
		{
			bool constructed = false;
			try
			{
				mCurrent = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public override AbstractProperty Clone()
		{
			throw new NotImplementedError(Translations.InternalError, "Not implemented.", 1313, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOXvSymPwYaaNMwcFyKRllchXXTUaNXrnvSVuSMsikPfaJoKqoUwPfUiseFdUXaIIuPAVCcvQRswLPoAZOOLOXXX");
		}

		public override void UpdateFrom(AbstractProperty pFrom)
		{
			throw new NotImplementedError(Translations.InternalError, "cFileThumbnailProperty::RestoreChildPropertiesFrom() is not implemented.", 1328, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOJngYsjDqoLuOIdGADPzvTUYtBRcOwkketnkyiKUCHhZlRHUVqvepSnjkvIopPzwCnynltGIggqBPfsGaLublEphdAtNOFJcCMEyIWSOLOXXX");
		}

		public override string ToString()
		{
			throw new NotImplementedError(Translations.InternalError, "cFileThumbnailProperty::ToString() is not implemented.", 1362, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOwcsbQbeNykmghbhNbCSDzdiWBvsXnJQrDNOFCsaTbvbqMMxLgAegPZquPSFfpMuWqzzSFSFAqQbrZIFOLOXXX");
		}

		public override void Visit(TextFileSerializer pFile)
		{
			checked
			{
				pFile.NestingDepth++;
				pFile.WriteBitmap(GetId(), mCurrent);
				pFile.NestingDepth--;
			}
		}

		/// <summary>
		/// A CorruptedFileException while reading leaves the property with no bitmap instead of
		/// failing the load; any other exception still propagates. RaiseChanged is not called in
		/// either case.
		/// </summary>
		public override void ReadFrom(TextFileSerializer pFile, PropertyElement pPacket)
		{
			try
			{
				mCurrent = pFile.ReadBitmap(pPacket);
			}
			catch (CorruptedFileException)
			{
				mCurrent = null;
			}
		}

		[SpecialName]
		public Bitmap GetBitmapValue()
		{
			return mCurrent;
		}

		[SpecialName]
		public void SetBitmapValue(Bitmap pNewValue)
		{
			// Unlike the other setters, this one does not compare values and does not call RaiseChanged.
			// Only the reference is stored.
			mCurrent = pNewValue;
		}

		/// <summary>
		/// Only the reference is dropped; Bitmap.Dispose is not called here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					mCurrent = null;
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}
	}
	/// <summary>
	/// Stores a file path that is kept as a full path in memory but saved relative to the folder of
	/// the file being written.
	/// </summary>
	internal class PathProperty : PropertyBase
	{
		protected string path;

		public PathProperty(string pID, string pUIName, string pInitialValue, HistoryManager pHistory) : base(pID, pUIName, pHistory)
		{
			bool constructed = false;
			try
			{
				path = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public PathProperty(string pID, string pInitialValue, HistoryManager pHistory) : base(pID, pHistory)
		{
			bool constructed = false;
			try
			{
				path = pInitialValue;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		public override AbstractProperty Clone()
		{
			return new PathProperty(GetId(), GetLabel(), path, null);
		}

		public override void UpdateFrom(AbstractProperty pFrom)
		{
			if (GetId() != pFrom.GetId())
			{
				throw new ArgumentError(Translations.InternalError, $"The ID '{pFrom.GetId()}' of the parameter pFrom should be equal to '{GetId()}'", 1520, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOWApzpLbrSDmalewCkqPLGSfadrRwPuGdAmgfznZbCuUNNKWdQDqgslAuuoxmVSmVSdFZwvkEOTAANdnzSlHDVwzECUvFVOLOXXX");
			}
			PathProperty source = pFrom as PathProperty;
			if (source == null)
			{
				throw new ArgumentError(Translations.InternalError, "Argument type is wrong. The parameter pFrom should be of the cPathProperty^ type", 1528, "XXXOLOZobRYnqNNDpivPCPuVtpMcOeHSlpqEJUKSdcZkYHmPbZfWNbkPDfvazyAwxHfEHFpRnExOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOWApzpLbrSDmalewCkqPLGSfadrRwPuGdAmgfznZbCuUNNKWdQDqgslAuuoxmVSmVSdFZwvkEOTAANdnzSlHDVwzECUvFVOLOXXX");
			}
			SetPathValue(source.path);
		}

		public override string ToString()
		{
			return "\"" + path + "\"";
		}

		/// <summary>
		/// The base folder is the directory of the serializer's current file; for example,
		/// GetDirectoryName turns C:\proj\scene.prj into C:\proj. The string stored under the ID is
		/// whatever FileHelper.GetRelativePath returns for the in-memory path against that folder,
		/// and the path field itself is left unchanged by saving.
		/// </summary>
		public override void Visit(TextFileSerializer pFile)
		{
			checked
			{
				pFile.NestingDepth++;
				string projectPath = pFile.GetFileName();
				projectPath = System.IO.Path.GetDirectoryName(projectPath);
				string relativePath = FileHelper.GetRelativePath(path, projectPath);
				pFile.WriteString(GetId(), relativePath);
				pFile.NestingDepth--;
			}
		}

		public override void ReadFrom(TextFileSerializer pFile, PropertyElement pPacket)
		{
			// This mirrors Visit: the stored text is relative to the project file's folder and
			// is turned back into a full path here. The full path is assigned directly, without
			// RaiseChanged.
			string relativePath = pFile.ReadString(pPacket);
			string projectPath = pFile.GetFileName();
			projectPath = System.IO.Path.GetDirectoryName(projectPath);
			path = FileHelper.GetFullPathFromRelative(relativePath, projectPath);
		}

		[SpecialName]
		public virtual string GetPathValue()
		{
			return path;
		}

		[SpecialName]
		public virtual void SetPathValue(string pNewValue)
		{
			// Paths are compared as plain strings, so two spellings of the same location
			// (different letter case or separators) count as a change and call RaiseChanged.
			if (path != pNewValue)
			{
				path = pNewValue;
				RaiseChanged();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}
	}
	/// <summary>
	/// Undoable step that passes a property to HistoryManager.AddChangedLevel. It keeps a history
	/// snapshot for Undo and a copy of the property for Redo.
	/// </summary>
	internal class PropertyMoveCommand : UndoableAction
	{
		private HistoryManager mHistory;

		/// <summary>
		/// Snapshot of the whole history, taken in CanExecute and restored by Undo.
		/// </summary>
		private AbstractProperty mMemento;

		private AbstractProperty mProperty;

		/// <summary>
		/// Copy of the property as it was when CanExecute ran; Redo writes it back into mProperty.
		/// </summary>
		private AbstractProperty mPropertySnapshot;

		/// <summary>
		/// Filled from the property's ToString in CanExecute; GetDescription returns null until
		/// then.
		/// </summary>
		private string mDescription;

		public PropertyMoveCommand(HistoryManager pHistory, AbstractProperty pProperty)
		{
			mHistory = pHistory;
			mProperty = pProperty;
		}

		public override string GetDescription()
		{
			return mDescription;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool CanExecute()
		{
			// The description, a snapshot of the history and a copy of the property's current
			// value are all captured here, before anything changes. Redo relies on the
			// property copy and Undo relies on the history snapshot, so both must be taken at this
			// point.
			mDescription = mProperty.ToString();
			mMemento = mHistory.Clone();
			mPropertySnapshot = mProperty.Clone();
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Execute()
		{
			// Execute takes no snapshot of its own, so Undo and Redo depend on CanExecute having
			// run first.
			mHistory.AddChangedLevel(mProperty);
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Undo()
		{
			// The history is restored as a whole; mProperty itself is not touched here.
			mHistory.UpdateFrom(mMemento);
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Redo()
		{
			// The property's value is put back from the copy taken in CanExecute. Then the same
			// step as Execute runs, which registers the property with the history.
			mProperty.UpdateFrom(mPropertySnapshot);
			return Execute();
		}
	}
	/// <summary>
	/// Undoable step that sets HistoryManager.CurrentLevel to the level fixed at construction.
	/// </summary>
	internal class ChangeLevelCommand : UndoableAction
	{
		private HistoryManager mHistory;

		private AbstractProperty mMemento;

		private int mLevel;

		public ChangeLevelCommand(HistoryManager pHistory, int pLevel)
		{
			mHistory = pHistory;
			mLevel = pLevel;
		}

		public override string GetDescription()
		{
			return Translations._("Change timeline level");
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool CanExecute()
		{
			// The snapshot must be taken before the level is changed, because Undo restores
			// exactly this state.
			mMemento = mHistory.Clone();
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Execute()
		{
			mHistory.CurrentLevel = mLevel;
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Undo()
		{
			mHistory.UpdateFrom(mMemento);
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Redo()
		{
			// Sets the same stored level again and takes no new snapshot, so a later Undo restores
			// the state captured by the first CanExecute.
			return Execute();
		}
	}
	/// <summary>
	/// Undoable step that calls InsertVersionAfter for the level given at construction. Undo
	/// restores the snapshot from CanExecute, and Redo inserts again after the same level without
	/// refreshing mMemento.
	/// </summary>
	internal class CreateVersionCommand : UndoableAction
	{
		private HistoryManager mHistory;

		private int mLevel;

		private AbstractProperty mMemento;

		public CreateVersionCommand(HistoryManager pHistory, int pLevel)
		{
			mHistory = pHistory;
			mLevel = pLevel;
		}

		public override string GetDescription()
		{
			return Translations._("Create version");
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool CanExecute()
		{
			mMemento = mHistory.Clone();
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Execute()
		{
			mHistory.InsertVersionAfter(mLevel);
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Undo()
		{
			mHistory.UpdateFrom(mMemento);
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Redo()
		{
			return Execute();
		}
	}
	/// <summary>
	/// Undoable step that removes the level given at construction through RemoveLevel. Undo does
	/// not reinsert that level; it replaces the whole history with the snapshot taken in
	/// CanExecute.
	/// </summary>
	internal class RemoveVersionCommand : UndoableAction
	{
		private HistoryManager mHistory;

		private int mLevel;

		private AbstractProperty mMemento;

		public RemoveVersionCommand(HistoryManager pHistory, int pLevel)
		{
			mHistory = pHistory;
			mLevel = pLevel;
		}

		public override string GetDescription()
		{
			return Translations._("Remove version");
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool CanExecute()
		{
			mMemento = mHistory.Clone();
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Execute()
		{
			mHistory.RemoveLevel(mLevel);
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Undo()
		{
			mHistory.UpdateFrom(mMemento);
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Redo()
		{
			return Execute();
		}
	}
	/// <summary>
	/// Undoable step that sets one level's comment and the history-wide StopOnComment flag
	/// together.
	/// </summary>
	internal class ModifyHistoryCommentCommand : UndoableAction
	{
		private HistoryManager mHistory;

		private int mLevel;

		private string mComment;

		private bool mStopOnComment;

		private AbstractProperty mMemento;

		public ModifyHistoryCommentCommand(HistoryManager pHistory, int pLevel, string pComment, [MarshalAs(UnmanagedType.I1)] bool pStopOnComment)
		{
			mHistory = pHistory;
			mLevel = pLevel;
			mComment = pComment;
			mStopOnComment = pStopOnComment;
		}

		public override string GetDescription()
		{
			return Translations._("Modify history comment");
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool CanExecute()
		{
			mMemento = mHistory.Clone();
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Execute()
		{
			// Both changes are applied in this order on each Execute and Redo. Undo does not
			// reverse them one by one; it restores the snapshot taken in CanExecute.
			mHistory.ApplyLevelComment(mLevel, mComment);
			mHistory.StopOnComment = mStopOnComment;
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Undo()
		{
			mHistory.UpdateFrom(mMemento);
			return true;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public override bool Redo()
		{
			return Execute();
		}
	}
}
