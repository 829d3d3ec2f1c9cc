/*
 * Binds the tone mapping setting to the generic enum drop-down. The base class builds name, value
 * and description arrays from DrabeVex.eToneMappingOperator. This class then swaps in translated
 * menu labels and exposes the selection as a typed enum value.
 */
using OloLocalize;
using DrabeVex;
using App.Ui;

namespace App.Presets {
	/// <summary>
	/// Drop-down setting for the tone mapping method, stored as the name of a
	/// DrabeVex.eToneMappingOperator member.
	/// </summary>
	internal class ToneMappingOperatorProperty : EnumProperty
	{
		public ToneMappingOperatorProperty(string finalName, string groupName, DrabeVex.eToneMappingOperator value, HistoryManager history) : base(finalName, groupName, typeof(DrabeVex.eToneMappingOperator), (int)value, history)
		{
			// If InitializeDescriptions throws, the base is disposed before the exception leaves,
			// since no caller ever gets an object to dispose.
			bool initialized = false;
			try
			{
				InitializeDescriptions();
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

		public override AbstractProperty Clone()
		{
			// The copy keeps the id, label and selection but is built with a null history manager.
			return new ToneMappingOperatorProperty(GetId(), GetLabel(), (DrabeVex.eToneMappingOperator)GetValue(selectedTag), null);
		}

		public override void UpdateFrom(AbstractProperty source)
		{
			if (GetId() != source.GetId())
			{
				throw new ArgumentError(Translations.InternalError, string.Format("The ID '{0}' of the parameter pFrom should be equal to '{1}'", source.GetId(), GetId()), 60, "XXXOLOqdunCaCaMSegAuCigsICRUsrEGtOtohiKnylNaCdIIxsHBBKmSLyIQIePETmqScaiQXqVFqlVGLOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOhBHbAdUCzNnMRJvuocOjeeIoMPxENmIJIvUQpILzeBNcitZmlVzClmGGGPzJuskTFhqkwpHxAoEJtmmMoxoVjIkzaaxBnRgFcdueoekycCJPOLOXXX");
			}
			ToneMappingOperatorProperty other = source as ToneMappingOperatorProperty;
			if (other == null)
			{
				throw new ArgumentError(Translations.InternalError, "Argument type is wrong. The parameter pFrom should be of the cToneMappingOperatorProperty^ type", 68, "XXXOLOqdunCaCaMSegAuCigsICRUsrEGtOtohiKnylNaCdIIxsHBBKmSLyIQIePETmqScaiQXqVFqlVGLOLOXXX", "Wed Jul 24 15:14:39 2019", "XXXOLOhBHbAdUCzNnMRJvuocOjeeIoMPxENmIJIvUQpILzeBNcitZmlVzClmGGGPzJuskTFhqkwpHxAoEJtmmMoxoVjIkzaaxBnRgFcdueoekycCJPOLOXXX");
			}
			// Going through the setter means listeners are notified only when the selection
			// actually changes.
			ToneMappingOperator = other.ToneMappingOperator;
		}

		public virtual DrabeVex.eToneMappingOperator ToneMappingOperator
		{
			get
			{
				return (DrabeVex.eToneMappingOperator)GetValue(selectedTag);
			}
			set
			{
				// GetTag throws for a number that matches no member, so the selection stays
				// unchanged.
				string tag = GetTag((int)value);
				if (selectedTag != tag)
				{
					selectedTag = tag;
					RaiseChanged();
				}
			}
		}

		private void InitializeDescriptions()
		{
			// Slots are positional: index i labels the i-th name in Enum.GetNames order and
			// overwrites the DescriptionAttribute text the base loaded. An enum with fewer than
			// five members would put these writes out of range.
			Descriptions[0] = Translations._p("Tone Mapping Operator Drop Down Menu", "None");
			Descriptions[1] = Translations._p("Tone Mapping Operator Drop Down Menu", "Auto Tone Mapper");
			Descriptions[2] = Translations._p("Tone Mapping Operator Drop Down Menu", "Local Tone Mapper");
			Descriptions[3] = Translations._p("Tone Mapping Operator Drop Down Menu", "Advanced Local Tone Mapper");
			Descriptions[4] = Translations._p("Tone Mapping Operator Drop Down Menu", "Global Tone Mapper");
		}
	}
}
