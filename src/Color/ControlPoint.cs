using App.Ui;

namespace App.Color
{
	/// <summary>A curve point: position and in/out tangents.</summary>
	internal struct ControlPointValues
	{
		public float X;

		public float Y;

		public float InX;

		public float InY;

		public float OutX;

		public float OutY;

		public ControlPointValues(float x, float y, float inX, float inY, float outX, float outY)
		{
			X = x;
			Y = y;
			InX = inX;
			InY = inY;
			OutX = outX;
			OutY = outY;
		}
	}

	/// <summary>One stored curve point of a ControlPointSettings, as six float children.</summary>
	internal class ControlPoint : AbstractProperty
	{
		private FloatProperty[] values;

		public ControlPoint(string id, ControlPointValues initial, HistoryManager history) : base(id, history)
		{
			string[] ids = { "X", "Y", "InX", "InY", "OutX", "OutY" };
			float[] numbers = { initial.X, initial.Y, initial.InX, initial.InY, initial.OutX, initial.OutY };
			values = new FloatProperty[6];
			for (int i = 0; i < 6; i++)
			{
				values[i] = new FloatProperty(ids[i], numbers[i], owner);
				Append(values[i]);
			}
		}

		public override AbstractProperty Clone()
		{
			return new ControlPoint(GetId(), GetValues(), null);
		}

		public ControlPointValues GetValues()
		{
			return new ControlPointValues(values[0].GetFloatValue(), values[1].GetFloatValue(), values[2].GetFloatValue(), values[3].GetFloatValue(), values[4].GetFloatValue(), values[5].GetFloatValue());
		}

		public void SetValues(ControlPointValues point)
		{
			float[] numbers = { point.X, point.Y, point.InX, point.InY, point.OutX, point.OutY };
			SuppressNotifications();
			for (int i = 0; i < 6; i++)
			{
				values[i].SetFloatValue(numbers[i]);
			}
			ResumeNotifications(true);
		}
	}
}
