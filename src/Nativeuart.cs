/*
 * Drives a USB serial link on Android through static calls on a Java class, and turns the string
 * messages it receives into sensor or switch packets. StartA creates the Java class and
 * initializes the device path. Each Msg method takes one string and logs it; the connect, error
 * and data handlers also manage polling and reconnects. While connected, SendData sends both
 * protocols' probes every three seconds, and incoming text is routed by the latched _nSerialTpye:
 * 1 to SensorData, 2 to SwitchData.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Nativeuart
/// </summary>
public class Nativeuart : Singleton<Nativeuart>
{

	private AndroidJavaClass nu;

	private AndroidJavaObject context;

	private AndroidJavaClass unityPlayer;

	private StringBuilder stringBuilder = new StringBuilder();

	private bool _buffer_check = false;

	private int _nAndroidSDK = 0;

	/// <summary>
	/// 0 until a packet containing DEV (1) or ARCADE (2) is seen; reset to 0 on disconnect or
	/// error.
	/// </summary>
	public int _nSerialTpye { get; private set; }

	public void StartA()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			Debug.Log("Run USB uart");
			nu = new AndroidJavaClass("com.fentador.nativeuart.Nativeuart");
			ComPortInit();
		}
	}

	public void LoadLibrary()
	{
		nu.CallStatic("LoadLibrary");
	}

	public void ComPortInit()
	{
		if (nu != null)
		{
			_nAndroidSDK = nu.CallStatic<int>("GetSDKVer");
			print(string.Format("android sdk ver : {0}", _nAndroidSDK));
			// Example: SDK 19 opens /dev/ttyUSB1 and SDK 23 opens /dev/ttyUSB0; versions 21, 22
			// and above 23 skip initialize.
			if (_nAndroidSDK <= 20)
			{
				nu.CallStatic("initialize", "/dev/ttyUSB1");
			}
			else if (_nAndroidSDK == 23)
			{
				nu.CallStatic("initialize", "/dev/ttyUSB0");
			}
		}
	}

	public void MsgInitialize(string _sMsg)
	{
		Debug.Log(string.Format("USB uart init : {0}", _sMsg));
	}

	public void MsgDeviceInfo(string _sMsg)
	{
		Debug.Log(string.Format("USB device info : {0}", _sMsg));
	}

	public void MsgDeviceCount(string _sMsg)
	{
		Debug.Log(string.Format("USB device count : {0}", _sMsg));
	}

	public void MsgReadDataCount(string _sMsg)
	{
		Debug.Log(string.Format("USB data count : {0}", _sMsg));
	}

	public void SendData()
	{
		if (nu != null)
		{
			nu.CallStatic("NativeuartUSBSend", "Q\n");
			// Both probes are sent because the attached device's protocol is not yet known.
			nu.CallStatic("NativeuartUSBSend", "{Q}\n");
		}
	}

	public void SendData(string _sData)
	{
		if (nu != null)
		{
			nu.CallStatic("NativeuartUSBSend", _sData);
		}
	}

	public void MsgDeviceConnect(string _sMsg)
	{
		// bool.Parse accepts only true or false, in any letter case, so any other text throws
		// here.
		bool bConnected = bool.Parse(_sMsg);
		Debug.Log(string.Format("USB uart : {0}", bConnected));
		if (bConnected)
		{
			if (IsInvoking("SendData"))
			{
				CancelInvoke("SendData");
			}
			// First poll after 0.2 s, then every 3 s; any earlier schedule is cancelled first so
			// polling never doubles.
			InvokeRepeating("SendData", 0.2f, 3f);
		}
		else
		{
			if (IsInvoking("Connect"))
			{
				CancelInvoke("Connect");
			}
			if (IsInvoking("SendData"))
			{
				CancelInvoke("SendData");
			}
			Invoke("Connect", 2f);
			_nSerialTpye = 0;
		}
	}

	public void MsgSerlalError(string _sMsg)
	{
		if (IsInvoking("Connect"))
		{
			CancelInvoke("Connect");
		}
		if (IsInvoking("SendData"))
		{
			CancelInvoke("SendData");
		}
		Disconnect();
		Debug.Log(string.Format("USB uart error : {0}", _sMsg));
		if (IsInvoking("Connect"))
		{
			CancelInvoke("Connect");
		}
		// Reconnection is retried two seconds after each error, and the type is forgotten until
		// the device identifies itself again.
		Invoke("Connect", 2f);
		_nSerialTpye = 0;
	}

	public void MsgReadData(string _msg)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// Messages longer than one character are whole packets; packets arriving while the
			// type is still 0 are dropped.
			if (_msg.Length > 1)
			{
				if (_msg.Contains("DEV"))
				{
					_nSerialTpye = 1;
				}
				else if (_msg.Contains("ARCADE"))
				{
					_nSerialTpye = 2;
				}
				if (_nSerialTpye == 1)
				{
					Singleton<SensorData>.Instance.SerialPacket(_msg);
				}
				else if (_nSerialTpye == 2)
				{
					Singleton<SwitchData>.Instance.SerialPacket(_msg);
				}
			}
			else
			{
				// Single characters and empty messages go to ReadData, which assembles {..} frames
				// across calls.
				ReadData(_msg);
			}
		}
	}

	private void ReadData(string _char)
	{
		if (_char.Equals("{"))
		{
			_buffer_check = true;
			stringBuilder.Append(_char);
		}
		else if (_char.Equals("}"))
		{
			_buffer_check = false;
			stringBuilder.Append(_char);
			string text = stringBuilder.ToString();
			stringBuilder.Clear();
			if (Application.platform == RuntimePlatform.Android)
			{
				if (text.Contains("DEV"))
				{
					_nSerialTpye = 1;
				}
				else if (text.Contains("ARCADE"))
				{
					_nSerialTpye = 2;
				}
				if (_nSerialTpye == 1)
				{
					Singleton<SensorData>.Instance.SerialPacket(text);
				}
				else if (_nSerialTpye == 2)
				{
					Singleton<SwitchData>.Instance.SerialPacket(text);
				}
			}
		}
		else if (_buffer_check)
		{
			stringBuilder.Append(_char);
		}
	}

	public void Connect()
	{
		if (nu != null)
		{
			nu.CallStatic("NativeuartUSBConnect");
		}
	}

	public void Disconnect()
	{
		if (IsInvoking("Connect"))
		{
			CancelInvoke("Connect");
		}
		if (IsInvoking("SendData"))
		{
			CancelInvoke("SendData");
		}
		if (nu != null)
		{
			nu.CallStatic("NativeuartUSBDisconnect");
		}
	}

	internal void AppQuit()
	{
		if (nu != null)
		{
			nu.CallStatic("AppQuit");
		}
	}
}
