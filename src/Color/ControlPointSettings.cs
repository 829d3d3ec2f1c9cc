/*
 * Keeps an editable curve model and mirrors its point count, points and interpolation mode into
 * child properties of one group. Each public edit calls its Core method, which changes the model
 * and then refreshes the children through UpdateControlPoints, and then notifies the owner if
 * there is one; calling a Core method alone never notifies. Values written into the children by
 * other code flow the other way: RaiseChanged copies them into the model. The updatingPoints flag
 * stops UpdateControlPoints' own writes from being copied back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using App.Ui;

namespace App.Color
{
	internal partial class ControlPointSettings : AbstractProperty
	{
		
		/// <summary>
		/// The constructor sizes the slot array from this value, so an instance keeps the number of
		/// slots it had when it was built even if the value changes later.
		/// </summary>
		public static int MaxPointCount = 10;
		
		/// <summary>
		/// The curve itself; the child properties hold a copy of it that UpdateControlPoints
		/// refreshes after every edit.
		/// </summary>
		private CurveModel curveModel;
		
		private IntProperty interpolationMode;
		
		private IntProperty pointCount;
		
		/// <summary>
		/// Only the first pointCount entries are live; UpdateControlPoints leaves slots past the
		/// model's point count as they were.
		/// </summary>
		private ControlPoint[] points;
		
		/// <summary>
		/// The constructor disposes the curve model and the base and rethrows on any failure, so a
		/// half-built instance never keeps its children registered.
		/// </summary>
		public ControlPointSettings(string name, string caption, CurveInterpolationMode mode, HistoryManager historyManager) : base(name, caption, historyManager) { try {
			this.curveModel = new CurveModel();
			// The mode reaches the model before UpdateControlPoints runs, so the interpolationMode
			// child's starting value of 1 is replaced by the requested mode.
			this.curveModel.SetMode((int)mode);
			// The starting count of 2 is replaced at the end of the constructor by the model's
			// actual point count.
			this.pointCount = new IntProperty("CPCount", 2, this.owner);
			this.Append(this.pointCount);
			this.points = new ControlPoint[MaxPointCount];
			for (int index = 0; index < MaxPointCount; index++)
			{
				// Children are named CP0, CP1 and so on, up to one less than MaxPointCount, and
				// all start with six zero values.
				this.points[index] = new ControlPoint("CP" + index.ToString(), new ControlPointValues(0f, 0f, 0f, 0f, 0f, 0f), this.owner);
				this.Append(this.points[index]);
			}
			this.interpolationMode = new IntProperty("InterpolationMode", 1, this.owner);
			this.Append(this.interpolationMode);
			// Copies the new model into the children so that the model and the stored values agree
			// from the start.
			this.UpdateControlPoints();
		} catch { this.Dispose(true); throw; }}
		
		private void DisposeCurveModel()
		{
			// Nulling the field makes a second call do nothing and makes RaiseChanged skip writing
			// into the model.
			if (this.curveModel != null) {
				((IDisposable)this.curveModel).Dispose();
				this.curveModel = null;
			}
		}
		
		public int GetPointCount()
		{
			return this.pointCount.GetIntValue();
		}
		
		public ControlPoint GetPoint(int index)
		{
			// The bound is the live point count, not the array length, so the spare slots can't be
			// read through here.
			if (index < 0 || index >= this.pointCount.GetIntValue())
			{
				throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex must be greater or equal to zero and less than fCPCount.", 486, "XXXOLOghvkULdcxxUyuxtNpNHAywKxEeFjsISTbhpXfLHyqocrkCwSBmHUGDBOVXtfPXVhbdMyEFeKedNiysJKVPeiOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOznPVFvoKdtcsKHTjEYSmMzqmrsKydZkupzprRRycbioarwXqtaRCYiahlhLIumxWIetobhfEkGgDqabAvUvsytJRtTwEVJztnqSdnGuMRDSLJOLOXXX");
			}
			return this.points[index];
		}
		
		/// <summary>
		/// Returns the value from the model's AddPoint, or -1 when the curve is full, and notifies
		/// the owner only when a point was added.
		/// </summary>
		public int AddPoint(float x, float y)
		{
			int index = this.AddPointCore(x, y);
			if (this.owner != null && index != -1)
			{
				this.NotifyOwner();
			}
			return index;
		}
		
		public int AddPointCore(float x, float y)
		{
			// Example: with 10 points and MaxPointCount 10, 10 >= 10 returns -1 without touching
			// the model or the children.
			if (this.pointCount.GetIntValue() >= MaxPointCount)
			{
				return -1;
			}
			int result = this.curveModel.AddPoint(x, y);
			this.UpdateControlPoints();
			return result;
		}
		
		/// <summary>
		/// Returns 1 when a point was removed and 0 when the curve already has two points; an index
		/// out of range throws before either case.
		/// </summary>
		public int RemovePoint(int index)
		{
			bool result = this.TryRemovePoint(index);
			if (this.owner != null)
			{
				if (result)
				{
					this.NotifyOwner();
				}
			}
			return (!result) ? 0 : 1;
		}
		
		public bool TryRemovePoint(int index)
		{
			if (index < 0 || index >= this.pointCount.GetIntValue())
			{
				throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex must be greater or equal to zero and less than fCPCount.", 545, "XXXOLOghvkULdcxxUyuxtNpNHAywKxEeFjsISTbhpXfLHyqocrkCwSBmHUGDBOVXtfPXVhbdMyEFeKedNiysJKVPeiOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOHmruwcMlXsjquJdomlySYHxkvPqkYdyYKoCHrqJnyuFzcnAFUQGDPxEgdclyZAXLPmkEHiUeBbbMOLOXXX");
			}
			// The curve keeps at least two points. With a count of 2 this returns false and leaves
			// the model unchanged.
			if (this.pointCount.GetIntValue() <= 2)
			{
				return false;
			}
			this.curveModel.RemovePoint(index);
			this.UpdateControlPoints();
			return true;
		}
		
		public int SetPoint(int index, float x, float y)
		{
			int result = this.SetPointCore(index, x, y);
			// Unlike AddPoint and RemovePoint, this notifies the owner whatever the model returns.
			if (this.owner != null)
			{
				this.NotifyOwner();
			}
			return result;
		}
		
		public int SetPointCore(int index, float x, float y)
		{
			if (index < 0 || index >= this.pointCount.GetIntValue())
			{
				throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex must be greater or equal to zero and less than fCPCount.", 583, "XXXOLOghvkULdcxxUyuxtNpNHAywKxEeFjsISTbhpXfLHyqocrkCwSBmHUGDBOVXtfPXVhbdMyEFeKedNiysJKVPeiOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOTvAJIuDDQsoEgngYACqvYnOfitUvkbNxckizjCJyHwgTwaErnzFzEHoXegRkoyLbhPNtTZYSBLQnNLUXIhIXKnylJIOLOXXX");
			}
			int result = this.curveModel.MovePoint(index, x, y);
			this.UpdateControlPoints();
			return result;
		}
		
		public void SetPointTangents(int index, float inX, float inY, float outX, float outY)
		{
			this.SetPointTangentsCore(index, inX, inY, outX, outY);
			if (this.owner != null)
			{
				this.NotifyOwner();
			}
		}
		
		public void SetPointTangentsCore(int index, float inX, float inY, float outX, float outY)
		{
			if (index < 0 || index >= this.pointCount.GetIntValue())
			{
				throw new IndexOutOfRangeError(OloLocalize.Translations.InternalError, "pIndex must be greater or equal to zero and less than fCPCount.", 613, "XXXOLOghvkULdcxxUyuxtNpNHAywKxEeFjsISTbhpXfLHyqocrkCwSBmHUGDBOVXtfPXVhbdMyEFeKedNiysJKVPeiOLOXXX", "Wed Jul 24 15:14:38 2019", "XXXOLOVPJVPKpDvzRtokVLxTTPnSngTTxgLDlyduyqoWdTpDCBXFIGZgFOErPRvrVnEmnryWZxCKlcubRcGzyIJhqMZmuFjQOOdqxlJxuFjMIOLOXXX");
			}
			// The in and out tangents are set by two separate model calls, and the children are
			// refreshed only after both.
			this.curveModel.SetInTangent(index, inX, inY);
			this.curveModel.SetOutTangent(index, outX, outY);
			this.UpdateControlPoints();
		}
		
		public CurveInterpolationMode GetInterpolationMode()
		{
			// Read from the model rather than the interpolationMode child, which is only a copy of
			// it.
			return (CurveInterpolationMode)this.curveModel.GetMode();
		}
		
		public void SetInterpolationMode(CurveInterpolationMode mode)
		{
			this.SetInterpolationModeCore(mode);
			if (this.owner != null)
			{
				this.NotifyOwner();
			}
		}
		
		public void SetInterpolationModeCore(CurveInterpolationMode mode)
		{
			this.curveModel.SetMode((int)mode);
			this.UpdateControlPoints();
		}
		
		/// <summary>
		/// Evaluates the model directly. A child value written by other code affects the result
		/// only after RaiseChanged has copied it in.
		/// </summary>
		public float EvaluateCurve(float x)
		{
			return this.curveModel.Evaluate(x);
		}
		
		public bool IsEndpointClamped()
		{
			return this.curveModel.IsEndpointClamped();
		}
		
		public bool IsCurveLocked()
		{
			return this.curveModel.IsLocked();
		}
		
		public CurveModel GetCurveModel()
		{
			return this.curveModel;
		}
		
		/// <summary>
		/// True while UpdateControlPoints writes the children, so that RaiseChanged doesn't copy
		/// those same values back into the model.
		/// </summary>
		private bool updatingPoints;
		
		/// <summary>
		/// Copies the curve model's points and mode into the stored children, raising one change.
		/// </summary>
		private void UpdateControlPoints()
		{
			ControlPointValues[] values = this.curveModel.GetPoints();
			this.updatingPoints = true;
			// Holds notifications while the count, each point and the mode are written, so the
			// child writes aren't passed on one at a time.
			this.SuppressNotifications();
			this.pointCount.SetIntValue(values.Length);
			for (int index = 0; index < values.Length; index++)
			{
				this.points[index].SetValues(values[index]);
			}
			this.interpolationMode.SetIntValue(this.curveModel.GetMode());
			this.ResumeNotifications(true);
			// The flag is cleared only after ResumeNotifications, so the change raised there skips
			// the copy into the model.
			this.updatingPoints = false;
		}
		
		/// <summary>
		/// Values put into the children from outside (undo, a loaded file, a preset) go back into
		/// the curve model before the change is passed on.
		/// </summary>
		protected override void RaiseChanged()
		{
			if (!this.updatingPoints && this.curveModel != null)
			{
				// The array is sized from the count child. If that count has been changed from
				// outside, it decides how many slots are read into the model.
				ControlPointValues[] values = new ControlPointValues[this.pointCount.GetIntValue()];
				for (int index = 0; index < values.Length; index++)
				{
					values[index] = this.points[index].GetValues();
				}
				this.curveModel.SetMode(this.interpolationMode.GetIntValue());
				this.curveModel.SetPoints(values);
			}
			base.RaiseChanged();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				try {
					// The finally makes the base dispose even if disposing the curve model throws.
					this.DisposeCurveModel();
				} finally { base.Dispose(true); }
			} else { base.Dispose(false); }
		}
	}
}
