/*
 * Records one history step as a property tree: a kind code, the id of a changed property, a UTC
 * timestamp, a user, a comment, machine info and a cloned snapshot of the source node, appended as
 * children in that order. The kind decides which children GetVisitableChildren exposes and how
 * ToString and ToEntryInfo describe the level. Kind 2 points at one changed property inside the
 * snapshot through its stored id, while the other kinds describe the level as a whole. Both
 * constructors share Initialize and dispose the base object if it throws.
 */
namespace App.Ui
{
	internal class HistoryLevel : AbstractProperty
	{
		/// <summary>
		/// Snapshot made by source.Clone() in Initialize; kind 2 levels look up their changed
		/// property inside it by changedId.
		/// </summary>
		public AbstractProperty Node;

		private IntProperty category;

		private StringProperty changedId;

		private StringProperty user;

		private DateTimeProperty timestamp;

		private StringProperty comment;

		private StringProperty machineInfo;

		public HistoryLevel(AbstractProperty source, AbstractProperty changed, HistoryLevelKind kind, string info)
			: base("HistoryLevel", null)
		{
			// constructed stays false if Initialize throws, so the finally block disposes the base
			// object before the exception propagates; on success nothing is disposed.
			bool constructed = false;
			try
			{
				Initialize(source, changed, kind, info);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Same as the other constructor but with no machine info, which Initialize then stores as
		/// an empty string.
		/// </summary>
		public HistoryLevel(AbstractProperty source, AbstractProperty changed, HistoryLevelKind kind)
			: base("HistoryLevel", null)
		{
			bool constructed = false;
			try
			{
				Initialize(source, changed, kind, null);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void Initialize(AbstractProperty source, AbstractProperty changed, HistoryLevelKind kind, string info)
		{
			Node = source.Clone();
			// The time is taken in UTC once, before any child is built.
			System.DateTime dateTime = System.DateTime.UtcNow;
			if (changed != null)
			{
				// The changed property is stored as an id relative to source, so that it can be
				// found again inside Node with FindByFullId.
				changedId = new StringProperty("HyChgedID", source.GetIdPath(changed), owner);
			}
			else
			{
				changedId = new StringProperty("HyChgedID", "", owner);
			}
			category = new IntProperty("HyCat", (int)kind, owner);
			// The user starts as the translated word for Unknown, and nothing in this class
			// changes it later.
			user = new StringProperty("HyUser", OloLocalize.Translations.@_("Unknown"), owner);
			timestamp = new DateTimeProperty("HyDT", dateTime, owner);
			comment = new StringProperty("HyCom", "", owner);
			// A null info becomes an empty string so the machine info property never holds null.
			if (info == null)
			{
				info = "";
			}
			machineInfo = new StringProperty("HyMInf", info, owner);
			// Children are appended in the same order GetVisitableChildren lists them, with the
			// snapshot last.
			Append(category);
			Append(changedId);
			Append(timestamp);
			Append(user);
			Append(comment);
			Append(machineInfo);
			Append(Node);
		}

		/// <summary>
		/// Lists the fixed fields, then adds by kind: the whole snapshot for kinds 1 and 5, only
		/// the changed property for kind 2, nothing more for kind 4, and an InvalidOperationError
		/// for any other value.
		/// </summary>
		protected override System.Collections.Generic.List<AbstractProperty> GetVisitableChildren()
		{
			System.Collections.Generic.List<AbstractProperty> list = new System.Collections.Generic.List<AbstractProperty>();
			list.Add(category);
			list.Add(changedId);
			list.Add(timestamp);
			list.Add(user);
			list.Add(comment);
			list.Add(machineInfo);
			IntProperty kind = category;
			if (kind.GetIntValue() == 1)
			{
				list.Add(Node);
			}
			else if (kind.GetIntValue() == 2)
			{
				// For this reserved id there is no lookup in the snapshot; a new IntProperty with
				// value 0, named by the id, is listed instead.
				if (changedId.GetStringValue() == "HistoryLevelUnknownProperty")
				{
					list.Add(new IntProperty(changedId.GetStringValue(), 0, owner));
				}
				else
				{
					list.Add(Node.FindByFullId(changedId.GetStringValue()));
				}
			}
			else
			{
				if (kind.GetIntValue() != 4)
				{
					if (kind.GetIntValue() == 5)
					{
						list.Add(Node);
					}
					else
					{
						throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Unknown eHistoryLevelCategory in fCategory .", 360, "XXXOLOqgizBcKyMaPwOIYFlhaEDwZLQLIjbJvygeAYTDneTBmjKNVikDOBZZutXfpIMPFMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOyBLfcqKnnwdugorwmLNRcdLCOwAFiLaNDRfUqazbdCvGDThbwNLUqWEhUtNqHTMypwwHuqTAZswVeAdhhAXlCesyLUDIjnqBsiKVuwiiOCGumeeMUtzhKiSBQzSgBxoGxOLOXXX");
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Returns a translated label per kind, or the changed property's own text for kind 2; any
		/// kind outside 1, 2, 4 and 5 yields null.
		/// </summary>
		public override string ToString()
		{
			string text = null;
			switch (category.GetIntValue())
			{
			case 1:
				text = OloLocalize.Translations.@_("New");
				break;
			case 2:
				if (changedId.GetStringValue() == "HistoryLevelUnknownProperty")
				{
					text = OloLocalize.Translations.@_("Unknown");
				}
				else
				{
					text = Node.FindByFullId(changedId.GetStringValue()).ToString();
				}
				break;
			case 4:
				text = OloLocalize.Translations.@_("Version");
				break;
			case 5:
				text = OloLocalize.Translations.@_("Preset");
				break;
			}
			return text;
		}

		/// <summary>
		/// Fills the common fields from the stored children; only kind 2 gets a title and values,
		/// and versionNumber is left at its default for GetLevelInfo to set.
		/// </summary>
		public HistoryEntryInfo ToEntryInfo(AbstractProperty source, HistoryLevel previous)
		{
			HistoryEntryInfo info = new HistoryEntryInfo();
			info.kind = (HistoryLevelKind)category.GetIntValue();
			info.timestamp = timestamp.GetDateTimeValue();
			info.user = user.GetStringValue();
			info.comment = comment.GetStringValue();
			info.machineInfo = machineInfo.GetStringValue();
			string text;
			if (category.GetIntValue() == 2)
			{
				if (changedId.GetStringValue() == "HistoryLevelUnknownProperty")
				{
					info.title = OloLocalize.Translations.@_("Unknown");
					text = "";
					info.currentValue = text;
					info.previousValue = text;
				}
				else
				{
					// Example: if this level changed the property at id path p, current is p in
					// this snapshot and before is p in the previous level's snapshot, so the entry
					// shows the value after and before this step.
					AbstractProperty current = Node.FindByFullId(changedId.GetStringValue());
					AbstractProperty before = null;
					// When there is no previous level, or the lookup there yields null,
					// previousValue stays null rather than empty.
					if (previous != null)
					{
						before = previous.Node.FindByFullId(changedId.GetStringValue());
					}
					// The label is preferred, and the id is the fallback title.
					if (current.GetLabel() != null)
					{
						info.title = current.GetLabel();
					}
					else
					{
						info.title = current.GetId();
					}
					info.currentValue = current.ToString();
					if (before != null)
					{
						info.previousValue = before.ToString();
					}
				}
			}
			else
			{
				// Kinds other than 2 get empty strings for the title and both values.
				text = "";
				info.title = text;
				info.currentValue = text;
				info.previousValue = text;
			}
			return info;
		}

		/// <summary>
		/// Casts the stored integer back to the enum without checking its range.
		/// </summary>
		public HistoryLevelKind GetKind()
		{
			return (HistoryLevelKind)category.GetIntValue();
		}

		public void SetComment(string text)
		{
			comment.SetStringValue(text);
		}

		public string GetComment()
		{
			return comment.GetStringValue();
		}
	}
}
