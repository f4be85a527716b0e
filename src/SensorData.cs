/*
 * Parses JSON sensor packets into touch positions. StartA creates the static GetData subject that
 * ComPort's read thread feeds, and moves its items to the main thread; Nativeuart calls
 * SerialPacket directly. E1 values go to the error callback and DEV packets hide the connect
 * panel. C1 to C4 together with T become an XY point through NewMath, using SettingPage's size,
 * subtype and orientation.
 */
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
				int ec = int.Parse(jObject["E1"].ToString());
				CallbackErrChecked(ec);
			}
			else if (!jObject.ContainsKey("ERR") && !jObject.ContainsKey("HC") && !jObject.ContainsKey("KEY") && !jObject.ContainsKey("RESET"))
			{
				if (jObject.ContainsKey("DEV"))
				{
					Singleton<ConnectPanel>.Instance.IsHide = true;
					return;
				}
				int c1 = int.Parse(jObject["C1"].ToString());
				int c2 = int.Parse(jObject["C2"].ToString());
				int c3 = int.Parse(jObject["C3"].ToString());
				int c4 = int.Parse(jObject["C4"].ToString());
				double temperature = 0.0;
				try
				{
					temperature = double.Parse(jObject["T"].ToString());
				}
				catch
				{
					temperature = 30.0;
				}
				double[] position = null;
				int type = Singleton<SettingPage>.Instance.Type;
				string subtype = Singleton<SettingPage>.Instance.jsonConfig["subtype"].ToString();
				int subtypeA = 0;
				// Subtype "A" is passed as 1 and any other subtype as 0.
				if (subtype.Equals("A"))
				{
					subtypeA = 1;
				}
				if (Singleton<SettingPage>.Instance.Back)
				{
					// With Back set the pairs are swapped: C3 and C4 go first, then C1 and C2.
					position = Singleton<NewMath>.Instance.PositionXY(c3, c4, c1, c2, temperature, type, subtypeA);
				}
				else
				{
					position = Singleton<NewMath>.Instance.PositionXY(c1, c2, c3, c4, temperature, type, subtypeA);
				}
				OnTouchEnded((float)position[0], (float)position[1]);
			}
		}
		catch (Exception)
		{
		}
	}

	private void OnTouchEnded(float x, float y)
	{
		// Y is flipped against 1920, so y = 400 becomes 1520; if no handler is registered this
		// call throws, and the catch in SerialPacket drops the packet.
		CallbackTouchEnded(x, (0f - y) + 1920f, true);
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
