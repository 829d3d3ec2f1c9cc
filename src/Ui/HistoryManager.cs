/*
 * Keeps an undo-style history of a live node: savedNode is the node being edited, levels holds
 * snapshots of it, and currentLevel indexes the level the live node reflects. Start must run
 * first; most members throw InvalidOperationError while savedNode is null. Public operations
 * either record a command on the action queue and return true, or, when there is no queue, apply
 * the change directly through the internal methods and return false. Adding a level after moving
 * back drops the later levels. Moving to a level, updating or reading the manager copies that
 * level's snapshot back into the live node.
 */
namespace App.Ui
{
	internal class HistoryManager : AbstractProperty
	{
		/// <summary>
		/// May be null; when it is, each method that would record a command applies its change
		/// immediately instead.
		/// </summary>
		private ActionQueue actionQueue;

		/// <summary>
		/// Index into levels; stored as an IntProperty appended in Start alongside levels and
		/// stopOnComment.
		/// </summary>
		private IntProperty currentLevel;

		private HistoryLevelList levels;

		/// <summary>
		/// The live node itself, not a copy; a null value here is how members detect that Start has
		/// not run.
		/// </summary>
		private AbstractProperty savedNode;

		private BoolProperty stopOnComment;

		public HistoryManager(ActionQueue queue)
			: base("History", null)
		{
			bool constructed = false;
			try
			{
				actionQueue = queue;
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
		/// Must be called before the other members. The first level snapshots node, and
		/// levels.SourceNode keeps a separate clone for CreateItem to start from.
		/// </summary>
		public void Start(AbstractProperty node)
		{
			AbstractProperty.Placeholder(node);
			savedNode = node;
			currentLevel = new IntProperty("CurrentLevel", 0, null);
			levels = new HistoryLevelList(null);
			levels.Append(new HistoryLevel(node, null, HistoryLevelKind.Value1));
			levels.SourceNode = node.Clone();
			stopOnComment = new BoolProperty("StopOnComment", false, null);
			// Appended as children in this order, once the first level is already in the list.
			Append(currentLevel);
			Append(stopOnComment);
			Append(levels);
		}

		/// <summary>
		/// Valid only while the history holds exactly one level; it replaces that level with a
		/// fresh snapshot of node and leaves currentLevel at 0.
		/// </summary>
		public void OverwriteFirstLevel(AbstractProperty node)
		{
			if (levels.GetChildCount() != 1)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Cannot overwite History first level.", 87, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOOKIWIlbeUCEnWpXbbMnUmNGoDhbRWDlEoTtnEwSiPHvMMclVEanuwJRqaqWEgsLCjmtSFIsTuoghXsyzNOLOXXX");
			}
			levels.RemoveChildAt(0);
			levels.Append(new HistoryLevel(node, null, HistoryLevelKind.Value1));
		}

		public HistoryLevel GetLevel(int index)
		{
			// The upper bound is checked before the lower one, and either out-of-range direction
			// throws ArgumentError.
			if (index >= levels.GetChildCount())
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "pIndex is out of range.", 107, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOtQPvfEHqqCupRomZSgdEtsOZQETeUpuDrviOsTqnoHZFdSuzzMjUPkqrkLReMiYLtuHuKglyOLOXXX");
			}
			if (index < 0)
			{
				throw new ArgumentError(OloLocalize.Translations.InternalError, "pIndex cannot be less than zero.", 112, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOtQPvfEHqqCupRomZSgdEtsOZQETeUpuDrviOsTqnoHZFdSuzzMjUPkqrkLReMiYLtuHuKglyOLOXXX");
			}
			return levels.GetChild(index) as HistoryLevel;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SaveProperty(AbstractProperty changed)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 127, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOrVRszHHRsNrVbrREhPoeJhwxscvPDRjvDwcKfukXEpmGdFhPaxIorMrAYkVfcbMEiGQbKKEcUxgRreOLOXXX");
			}
			if (actionQueue != null)
			{
				actionQueue.Record(new PropertyMoveCommand(this, changed));
				return true;
			}
			AddChangedLevel(changed);
			return false;
		}

		/// <summary>
		/// Drops every level after the current one, appends level and makes it current, so a new
		/// change made after moving back discards the later branch.
		/// </summary>
		private void AppendLevel(HistoryLevel level)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 209, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOnGzgEYzsvHiYnbJSPmyYnUWeNcsOJDcnmBzxfSIGdlqagIwnaaoOyJIJWKhrbKKyuNgpMioricOLOXXX");
			}
			// Example: with levels 0 to 4 and currentLevel 2, levels 4 and 3 are removed, and the
			// new level lands at index 3 and becomes current. When the current level is already
			// last, nothing is removed.
			int last = levels.GetChildCount() - 1;
			if (last > CurrentLevel)
			{
				do
				{
					levels.RemoveChildAt(last);
					last--;
				}
				while (last > CurrentLevel);
			}
			levels.Append(level);
			currentLevel.SetIntValue(levels.GetChildCount() - 1);
		}

		internal void AddChangedLevel(AbstractProperty changed)
		{
			// The new level snapshots savedNode as it is now, with changed stored as an id path
			// relative to it.
			AbstractProperty node = savedNode;
			if (node == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 150, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOKQQUwMgcgICOPefmuzvoiCoDmfacdYgwlyuiRJpQqCbcRoXDbbewrINhPfsvsxrsSumHglOLOXXX");
			}
			AppendLevel(new HistoryLevel(node, changed, HistoryLevelKind.Value2));
		}

		/// <summary>
		/// Like AppendLevel but also removes the current level itself, so level takes over its
		/// index; it then raises the changed notification.
		/// </summary>
		private void ReplaceCurrentLevel(HistoryLevel level)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 233, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOtcHVpdQBVOBFiDnIqMTXuXcGPTYNqxZLZVLnJSyRPXUmwGztQMFacSeglIjwswzASLlaaWGFewydwooCOLOXXX");
			}
			// Example: with levels 0 to 4 and currentLevel 2, levels 4, 3 and 2 are removed, and
			// the new level lands at index 2, which stays current.
			int last = levels.GetChildCount() - 1;
			if (last >= CurrentLevel)
			{
				do
				{
					levels.RemoveChildAt(last);
					last--;
				}
				while (last >= CurrentLevel);
			}
			levels.Append(level);
			currentLevel.SetIntValue(levels.GetChildCount() - 1);
			RaiseChanged();
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetComment(string text)
		{
			AbstractProperty node = savedNode;
			if (node == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 262, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLONSpJfuHygbgzLTwhFCIpTwQuplTGhQjSAkrwhAVGiJCkpjnYTCkizSxdcAVqFtJhiJkTkwKpNOuOLOXXX");
			}
			if (actionQueue != null)
			{
				actionQueue.Record(new PresetChangeAction(this, text, node));
				return true;
			}
			ApplyComment(text);
			return false;
		}

		internal void ApplyComment(string text)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 295, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOBTbMTDapWhqQUgnwJLhZTkRHeLDmbMrgqIoAamHMgFjHUhesTgjFMaiYQDSikLuDGFGOLOXXX");
			}
			// If the current level is already a Value5 level, it is replaced, so repeated calls in
			// a row leave one such level with the newest snapshot and with text as its machine
			// info; otherwise a new level is appended.
			if ((levels.GetChild(currentLevel.GetIntValue()) as HistoryLevel).GetKind() == HistoryLevelKind.Value5)
			{
				ReplaceCurrentLevel(new HistoryLevel(savedNode, null, HistoryLevelKind.Value5, text));
				return;
			}
			AppendLevel(new HistoryLevel(savedNode, null, HistoryLevelKind.Value5, text));
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool InsertVersion(int index)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 337, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLODeZGtZotKJeHbctgFCfClJeFHOJsUIsjUbCSWNKrpvFfoyedPXVsraDRbOLOXXX");
			}
			if (actionQueue != null)
			{
				actionQueue.Record(new CreateVersionCommand(this, index));
				return true;
			}
			InsertVersionAfter(index);
			return false;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool InsertVersionAtCurrent()
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 324, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOqPTaburolgiEDhmQDpRSFyVGqRusVvtUjvDgIMqLnorfFaJjlacVPiaygCOLOXXX");
			}
			return InsertVersion(currentLevel.GetIntValue());
		}

		/// <summary>
		/// The version copies the snapshot at index and is inserted right after it. The current
		/// index is shifted by one when the insertion is at or before it.
		/// </summary>
		internal void InsertVersionAfter(int index)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 359, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOBWstnbKsYOTNufuaryqRwjfHqXlorECUnMlDKEnLLhBfVtKomOLOXXX");
			}
			// Example: with levels 0 to 3 and currentLevel 2, index 1 puts the version at 2 and
			// current moves to 3, still the same level; index 2 puts it at 3 and makes it current;
			// index 3 puts it at 4 and current stays 2.
			HistoryLevel version = new HistoryLevel((levels.GetChild(index) as HistoryLevel).Node, null, HistoryLevelKind.Value4);
			levels.InsertChild(version, index + 1);
			IntProperty level = currentLevel;
			// This shift keeps the current index pointing at the same level when the insertion is
			// before it, and makes the version current when it is inserted right after the current level.
			if (index <= level.GetIntValue())
			{
				level.SetIntValue(level.GetIntValue() + 1);
			}
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool RemoveVersion(int index)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 388, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOhztnPHxddrzKBuQofXCDINtAiuRPAIsXbBJHGdfeRxVUpXXyyFysYDmofVlNOLOXXX");
			}
			// The kind is checked before queuing, so no command is ever recorded for a level that
			// is not a version.
			if (GetLevelKind(index) != HistoryLevelKind.Value4)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "Cannot delete an History level that is not a Version level.", 394, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOhztnPHxddrzKBuQofXCDINtAiuRPAIsXbBJHGdfeRxVUpXXyyFysYDmofVlNOLOXXX");
			}
			if (actionQueue != null)
			{
				actionQueue.Record(new RemoveVersionCommand(this, index));
				return true;
			}
			RemoveLevel(index);
			return false;
		}

		/// <summary>
		/// Decrements the current index when the removed level is at or before it.
		/// </summary>
		internal void RemoveLevel(int index)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 417, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOAYcYdGwCdNKtfmDqRlBEOAgDTpvKyoGOvGAUPfHjGdgtXEYvoCKoOLOXXX");
			}
			// Example: with currentLevel 3, removing index 3 or index 1 sets it to 2, while
			// removing index 4 leaves it at 3.
			levels.RemoveChildAt(index);
			IntProperty level = currentLevel;
			if (index <= level.GetIntValue())
			{
				level.SetIntValue(level.GetIntValue() - 1);
			}
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool SetLevelComment(int index, string text, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool stop)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 439, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOCcCCKJiRqpRhmIqhArjePWJOItFyrfnmEKbUavBgeyZUmosAnLwDGGHfowZDdHqPxqMStEElBSaunEoFdxdkjOLOXXX");
			}
			if (actionQueue != null)
			{
				actionQueue.Record(new ModifyHistoryCommentCommand(this, index, text, stop));
				return true;
			}
			ApplyLevelComment(index, text);
			StopOnComment = stop;
			return false;
		}

		/// <summary>
		/// Writes only the level's comment child, leaving its snapshot and currentLevel untouched.
		/// </summary>
		internal void ApplyLevelComment(int index, string text)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 463, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLObhXetdbhvYEEYuhKotaqvvdhPDxgigywXLdRfFXZsFvQHVKxJtLtFPKJNexKQBllBRgIFxrnOLOXXX");
			}
			(levels.GetChild(index) as HistoryLevel).SetComment(text);
		}

		public string GetLevelComment(int index)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 482, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOjbiCLavMCdACHQmxzqvXfpArCWkRlunGkmoEqqiyOrPqyFgRqAQFrbxiddSMvYjtRoOLOXXX");
			}
			return (levels.GetChild(index) as HistoryLevel).GetComment();
		}

		/// <summary>
		/// Builds the entry from the level and its predecessor, then numbers version levels.
		/// </summary>
		public HistoryEntryInfo GetLevelInfo(int index)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 502, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOQQTeKtPyPqaLGhfpUarMjyyVNvcsrnnaDnNFkGiLfsnjjCSTDjiDNDyoTyqVKZbAZugKhWAKZDRshmPxOLOXXX");
			}
			int i;
			HistoryLevel previous = null;
			// Level 0 has no predecessor, so its entry gets no previous value.
			if (index != 0)
			{
				previous = (levels.GetChild(index - 1) as HistoryLevel);
			}
			HistoryLevel level = levels.GetChild(index) as HistoryLevel;
			HistoryEntryInfo info = level.ToEntryInfo(savedNode, previous);
			if (level.GetKind() == HistoryLevelKind.Value4)
			{
				info.versionNumber = 0;
				// Counts Value4 levels from index 0 through index inclusive, which gives a 1-based
				// version number; for example, with version levels at indexes 2 and 4, index 4
				// gets 2. Other kinds keep 0.
				for (i = 0; i <= index; i++)
				{
					if ((levels.GetChild(i) as HistoryLevel).GetKind() == HistoryLevelKind.Value4)
					{
						info.versionNumber++;
					}
				}
			}
			return info;
		}

		public HistoryLevelKind GetLevelKind(int index)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 546, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOZUVsUIQqVTmQwiiPdcsisMsVgusJQCisNNPMRHNLjPGAZxklBFejUhQTMRpDXNpxDtaOlNRQeALYGTABjbdqIKOLOXXX");
			}
			return (levels.GetChild(index) as HistoryLevel).GetKind();
		}

		public override void UpdateFrom(AbstractProperty source)
		{
			// After the base copies state from source, the live node is reset to the snapshot of
			// the restored current level.
			base.UpdateFrom(source);
			SyncNodeToCurrent();
		}

		public override void ReadFrom(TextFileSerializer serializer, PropertyElement element)
		{
			// The same resync runs after reading, so the live node matches the current level that
			// was read back.
			base.ReadFrom(serializer, element);
			SyncNodeToCurrent();
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool MoveToLevel(int index)
		{
			if (savedNode == null)
			{
				throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 607, "XXXOLOyoiXVgnRmmGXTuOLOXXX", "Fri Aug 30 08:27:18 2019", "XXXOLOjLnHeepJCOwQJcwZoSqZiNKPKwPIjEtbYCYjHslDouLCEtOkkShLkBvQeKhCNPOLOXXX");
			}
			if (actionQueue != null)
			{
				actionQueue.Record(new ChangeLevelCommand(this, index));
				return true;
			}
			CurrentLevel = index;
			return false;
		}

		/// <summary>
		/// Copies the snapshot of level index into the live node without changing currentLevel, so
		/// the two can disagree until SyncNodeToCurrent runs or CurrentLevel is set.
		/// </summary>
		public void SyncNodeTo(int index)
		{
			HistoryLevel level = levels.GetChild(index) as HistoryLevel;
			savedNode.UpdateFrom(level.Node);
		}

		/// <summary>
		/// Both sync methods copy into savedNode with UpdateFrom, so the live node object stays the
		/// same and only its contents change.
		/// </summary>
		public void SyncNodeToCurrent()
		{
			HistoryLevel level = levels.GetChild(currentLevel.GetIntValue()) as HistoryLevel;
			savedNode.UpdateFrom(level.Node);
		}

		internal int CurrentLevel
		{
			get
			{
				if (this.savedNode == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 1229, "XXXOLOqgizBcKyMaPwOIYFlhaEDwZLQLIjbJvygeAYTDneTBmjKNVikDOBZZutXfpIMPFMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOUcEsBUHrCduHgvwceONObNlkaHJhDmLoliklAWDDRIHbyJhiKBEQmpXgrWOLOXXX");
				}
				return currentLevel.GetIntValue();
			}
			set
			{
				if (this.savedNode == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 1240, "XXXOLOqgizBcKyMaPwOIYFlhaEDwZLQLIjbJvygeAYTDneTBmjKNVikDOBZZutXfpIMPFMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOIBNVbbPSoZsOVdqaMuETDAwuoNifkGNyjWztbirnaIdCwKdtZVlaQCSLlFOLOXXX");
				}
				// The index is written before syncing because SyncNodeToCurrent reads
				// currentLevel.
				currentLevel.SetIntValue(value);
				SyncNodeToCurrent();
			}
		}

		public int LevelCount
		{
			get
			{
				if (savedNode == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 1263, "XXXOLOqgizBcKyMaPwOIYFlhaEDwZLQLIjbJvygeAYTDneTBmjKNVikDOBZZutXfpIMPFMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOqSPqTcuYkrYmYUaJwpsUlxNsfknydpuNewAQJznJVkObjQdKOLVWrovaOLOXXX");
				}
				// Counts every level, including the first one added by Start.
				return levels.GetChildCount();
			}
		}

		public bool StopOnComment
		{
			get
			{
				if (savedNode == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 1281, "XXXOLOqgizBcKyMaPwOIYFlhaEDwZLQLIjbJvygeAYTDneTBmjKNVikDOBZZutXfpIMPFMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOTFqgvOCDRowESJSaPYWuytOVnTRcliCLAhxdEjKtsTBUzkOrRHLQuBJkObYOLOXXX");
				}
				// Kept as a BoolProperty child that Start creates with the value false.
				return stopOnComment.GetBoolValue();
			}
			set
			{
				if (savedNode == null)
				{
					throw new InvalidOperationError(OloLocalize.Translations.InternalError, "SetSavedProperty() must be called before using this method.", 1292, "XXXOLOqgizBcKyMaPwOIYFlhaEDwZLQLIjbJvygeAYTDneTBmjKNVikDOBZZutXfpIMPFMOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOfdMwLFPxrFBVyRSEldgjxzPmxSaQAWEJhmLeWwphtifEqnbgQzvKihrWjunOLOXXX");
				}
				stopOnComment.SetBoolValue(value);
			}
		}
	}
}
