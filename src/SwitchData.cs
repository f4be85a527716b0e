/*
 * Receives brace-framed switch strings, either from ComPort through the static GetData subject or
 * from Nativeuart directly. It strips the braces and passes each key to the registered callback,
 * except an ARCADE frame, which hides the connect panel instead.
 */
using Newtonsoft.Json.Linq;
using System;
using UniRx;

public class SwitchData : Singleton<SwitchData>
{
	public static Subject<string> GetData;

	public UniRx.IObservable<string> OnComPortData => GetData;

	private event OnCallbackKey CallbackKeyEnded;

	public void StartA()
	{
		GetData = new Subject<string>();
		OnComPortData.ObserveOnMainThread().Subscribe(delegate (string a)
		{
			SerialPacket(a);
		});
	}

	private string ReplaceData(string _sData)
	{
		// Drops the first and last character, so {UP} gives UP; a string shorter than two
		// characters throws and is dropped by SerialPacket.
		string text = _sData.Remove(0, 1);
		return text.Remove(text.Length - 1);
	}

	public void SerialPacket(string _sData)
	{
		try
		{
			_sData = ReplaceData(_sData);
			if (_sData.Equals("ARCADE"))
			{
				Singleton<ConnectPanel>.Instance.IsHide = true;
			}
			else
			{
				CallbackKeyEnded?.Invoke(_sData);
			}
		}
		catch (Exception)
		{
		}
	}

	private void OnKeyEnded(string _sKey)
	{
		CallbackKeyEnded(_sKey);
	}

	public void OnCallbackKeyEnded(OnCallbackKey onCallbackKey)
	{
		CallbackKeyEnded = onCallbackKey;
	}

	public delegate void OnCallbackKey(string _sKey);
}
