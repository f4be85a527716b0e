using Newtonsoft.Json.Linq;
using System;
using UniRx;
using UnityEngine;

public class SensorData : Singleton<SensorData>
{
	public static DateTime _sDateTime;

	public static DateTime _eDateTime;

	public static DateTime _nDateTime;

	public static Subject<string> GetData;

	public bool _bIsConnection = false;

	public UniRx.IObservable<string> OnComPortData => GetData;

	private event OnCallbackTouch CallbackTouchEnded;

	private event OnCallbackErr CallbackErrChecked;

	public void StartA()
	{
		GetData = new Subject<string>();
		OnComPortData.ObserveOnMainThread().Subscribe(delegate (string a)
		{
			SerialPacket(a);
		});
	}

	/// <summary>
	/// A malformed line is dropped. Error, HC, KEY and RESET packets are ignored. A missing or bad
	/// T falls back to 30.
	/// </summary>
	public void SerialPacket(string a)
	{
		try
		{
			JObject jObject = JObject.Parse(a);
			if (jObject.ContainsKey("E1"))
			{
				int ec = int.Parse((jObject["E1"]).ToString());
				CallbackErrChecked(ec);
			}
			else if (!jObject.ContainsKey("ERR") && !jObject.ContainsKey("HC") && !jObject.ContainsKey("KEY") && !jObject.ContainsKey("RESET"))
			{
				if (jObject.ContainsKey("DEV"))
				{
					Singleton<ConnectPanel>.Instance.IsHide = true;
					return;
				}
				int int2 = int.Parse((jObject["C1"]).ToString());
				int int3 = int.Parse((jObject["C2"]).ToString());
				int int4 = int.Parse((jObject["C3"]).ToString());
				int int5 = int.Parse((jObject["C4"]).ToString());
				double num = 0.0;
				try
				{
					num = double.Parse((jObject["T"]).ToString());
				}
				catch
				{
					num = 30.0;
				}
				double[] array = null;
				int type = Singleton<SettingPage>.Instance.Type;
				string value = (Singleton<SettingPage>.Instance.jsonConfig["subtype"]).ToString();
				// num2 is 1 only for subtype "A", otherwise 0.
				int num2 = 0;
				if (value.Equals("A"))
				{
					num2 = 1;
				}
				if (Singleton<SettingPage>.Instance.Back)
				{
					array = Singleton<NewMath>.Instance.PositionXY(int4, int5, int2, int3, num, type, num2);
				}
				else
				{
					array = Singleton<NewMath>.Instance.PositionXY(int2, int3, int4, int5, num, type, num2);
				}
				OnTouchEnded((float)array[0], (float)array[1]);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Flips Y against a 1920-pixel height, so for example y=100 becomes 1820. Throws if no
	/// callback has been registered.
	/// </summary>
	private void OnTouchEnded(float v1, float v2)
	{
		CallbackTouchEnded((float)v1, (float)((0f - v2) + 1920f), true);
	}

	public void OnCallbackTouchEnded(OnCallbackTouch onCallbackTouch)
	{
		CallbackTouchEnded = onCallbackTouch;
	}

	public void OnCallbackErrChecked(OnCallbackErr onCallbackErr)
	{
		CallbackErrChecked = onCallbackErr;
	}

	public delegate void OnCallbackTouch(float x, float y, bool show);

	public delegate void OnCallbackErr(int ec);
}
