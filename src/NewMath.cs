/*
 * Holds one FentadorMath.NewMath configured from JSON and turns four sensor counts plus
 * temperature into an XY position; StartA must run before SetMathConfig or PositionXY.
 */
using FentadorMath;
using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class NewMath : Singleton<NewMath>
{
	public FentadorMath.NewMath newMath;

	public void StartA()
	{
		newMath = new FentadorMath.NewMath();
	}

	public void SetMathConfig(JObject jObject)
	{
		newMath.SetSetting(jObject);
	}

	public double[] PositionXY(int c1, int c2, int c3, int c4, double temp, int inch, int subtype)
	{
		newMath.NewFiguresStart(c1, c2, c3, c4, temp, inch, subtype);
		Coords convert_point = newMath.convert_point;
		Coords convert_offset = newMath.convert_offset;
		// The result is convert_point minus convert_offset, both filled by NewFiguresStart.
		return new double[2]
		{
			convert_point.x - convert_offset.x,
			convert_point.y - convert_offset.y
		};
	}
}
