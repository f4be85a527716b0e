/*
 * Scans serial ports, probes each for a supported device, and keeps the port it finds alive with a
 * periodic ping, using one of three protocols chosen by type. FindComPort lists the port names and
 * Open tries them in order. Each Open starts the background read task if none is running, sends a
 * probe, and two seconds later CheckComPort decides whether to move on. The read task feeds every
 * byte to CheckMessage, which frames the replies and sets _bIsDevice and _bIsCheck. The
 * main-thread Invoke chain of CheckComPort, CheckWriteCom and CheckDevice reads those flags to
 * keep or drop the port.
 */
using FentadorMath;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class ComPort : MonoBehaviour
{
	private SerialPort mySerialPort;

	/// <summary>
	/// Indexed by the byte just read, 0..255.
	/// </summary>
	private byte[] recvBuf = new byte[1024];

	private List<string> _comList;

	private int _index;

	private bool readstart;

	private CancellationTokenSource cancel;

	private Task readTask;

	private int readByte;

	private byte recvByte;

	private string _tmp_buffer = "";

	private int[] _buffer = new int[256];

	/// <summary>
	/// True while bytes between a frame's start and end markers are being collected; bytes outside
	/// a frame are dropped.
	/// </summary>
	private bool _buffer_check = false;

	/// <summary>
	/// Set by the read task once the probe is answered; CheckComPort reads it to keep this port or
	/// try the next.
	/// </summary>
	private bool _bIsDevice = false;

	private int _buffer_index = 0;

	private StringBuilder stringBuilder = new StringBuilder();

	/// <summary>
	/// Cleared before each heartbeat ping and set again by a reply frame; CheckDevice reads it to
	/// tell whether the device still answers.
	/// </summary>
	private bool _bIsCheck = false;

	/// <summary>
	/// 0 and 2 use {..} text frames and 1 uses STX/ETX binary frames; any other value reads no
	/// frames and sends no probes.
	/// </summary>
	public int type = 0;

	/// <summary>
	/// Baud rate used by every Open, including rescans; FindComPort(int) replaces it.
	/// </summary>
	private int _b = 115200;

	/// <summary>
	/// The port is closed before the read task is cancelled and awaited, and CancelInvoke then
	/// stops any pending scan or heartbeat so nothing reopens it.
	/// </summary>
	public void AppQuit()
	{
		try
		{
			if (this.mySerialPort != null)
			{
				this.mySerialPort.Close();
				this.mySerialPort = null;
			}
		}
		catch (Exception)
		{
		}
		try
		{
			if (cancel != null)
			{
				cancel.Cancel();
				cancel.Dispose();
				cancel = null;
			}
			if (readTask != null)
			{
				readTask.Wait();
				readTask.Dispose();
				readTask = null;
			}
		}
		catch (Exception)
		{
		}
		CancelInvoke();
	}

	public void DisconnectComPort()
	{
		try
		{
			if (mySerialPort != null)
			{
				mySerialPort.Close();
				mySerialPort = null;
			}
		}
		catch (Exception)
		{
		}
	}

	public void FindComPort()
	{
		// Restarts the scan at the first port; with no ports, nothing opens and no retry is
		// scheduled from here.
		_index = 0;
		if (_comList != null)
		{
			_comList.Clear();
		}
		else
		{
			_comList = new List<string>();
		}
		string[] portNames = SerialPort.GetPortNames();
		foreach (string item in portNames)
		{
			_comList.Add(item);
		}
		if (_comList.Count > 0)
		{
			Open(_comList[0], _b);
		}
	}

	public void FindComPort(int _b)
	{
		_index = 0;
		// Stored so that later rescans, which Invoke through the parameterless overload, keep this
		// baud rate.
		this._b = _b;
		if (_comList != null)
		{
			_comList.Clear();
		}
		else
		{
			_comList = new List<string>();
		}
		string[] portNames = SerialPort.GetPortNames();
		foreach (string item in portNames)
		{
			_comList.Add(item);
		}
		if (_comList.Count > 0)
		{
			Open(_comList[0], _b);
		}
	}

	/// <summary>
	/// Runs on the read task, not the main thread, so results leave through Subjects observed on
	/// the main thread. Framing is {..} for types 0 and 2, and STX (2)/ETX (3) for type 1. The byte
	/// is appended from readByte, which holds the same value as a. Any exception, such as a frame
	/// too short to index, is swallowed and drops that frame.
	/// </summary>
	private void CheckMessage(int a)
	{
		try
		{
			if (type == 0)
			{
				// 123 and 125 are '{' and '}'; a '{' arriving mid-frame is appended without
				// restarting the frame.
				if (a == 123)
				{
					_buffer_check = true;
					// ConvertFromUtf32 turns each byte into the character with the same code, so
					// multi-byte UTF-8 text is not decoded.
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
				}
				else if (a == 125)
				{
					_buffer_check = false;
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
					string text = stringBuilder.ToString();
					stringBuilder.Clear();
					// Index 0 is the '{', so this tests the second character after it; a 'D' marks
					// a device announcement, and anything else is a sensor packet handed to the
					// main thread.
					if (text[2].Equals('D'))
					{
						_bIsDevice = true;
						_bIsCheck = true;
						Singleton<ConnectPanel>.Instance.ConnectSerialPort();
					}
					else
					{
						_bIsDevice = true;
						_bIsCheck = true;
						SensorData.GetData.OnNext(text);
					}
				}
				else if (_buffer_check)
				{
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
				}
			}
			else if (type == 1)
			{
				if (a == 2)
				{
					_buffer_check = true;
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
				}
				else if (a == 3)
				{
					_buffer_check = false;
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
					string frame = stringBuilder.ToString();
					stringBuilder.Clear();
					// Byte 96 at index 2 matches the probe command that WriteCom sends for type 1. Any
					// whole frame counts as proof that the link is alive.
					_bIsCheck = true;
					if (char.ConvertToUtf32(frame, 2) == 96)
					{
						_bIsDevice = true;
					}
				}
				else if (_buffer_check)
				{
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
				}
			}
			else
			{
				if (type != 2)
				{
					return;
				}
				if (a == 123)
				{
					_buffer_check = true;
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
				}
				else if (a == 125)
				{
					_buffer_check = false;
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
					string frame = stringBuilder.ToString();
					stringBuilder.Clear();
					// Index 1 is the first character after '{'; a frame with 'A' there is the only
					// type 2 frame that sets _bIsDevice and _bIsCheck.
					if (frame[1].Equals('A'))
					{
						_bIsDevice = true;
						_bIsCheck = true;
						Singleton<ConnectPanel>.Instance.ConnectSerialPort();
					}
					else
					{
						SwitchData.GetData.OnNext(frame);
					}
				}
				else if (_buffer_check)
				{
					stringBuilder.Append(char.ConvertFromUtf32(readByte));
				}
			}
		}
		catch (Exception)
		{
		}
	}

	private void CreateToken()
	{
		try
		{
			cancel = new CancellationTokenSource();
			// The loop polls BytesToRead without waiting, reads one byte per pass, and ends when
			// cancellation is requested.
			readTask = Task.Factory.StartNew(delegate
			{
				try
				{
					while (!cancel.IsCancellationRequested)
					{
						if (mySerialPort != null && mySerialPort.IsOpen && mySerialPort.BytesToRead > 0)
						{
							if (type == 1)
							{
								readByte = mySerialPort.ReadByte();
								recvByte = recvBuf[readByte];
								CheckMessage(readByte);
							}
							else
							{
								readByte = mySerialPort.ReadByte();
								recvByte = recvBuf[readByte];
								CheckMessage(readByte);
							}
						}
					}
				}
				catch (Exception)
				{
					// A read error stops the loop and clears cancel, so the next Open sees null
					// and starts a fresh task.
					cancel.Cancel();
					cancel = null;
				}
			}, cancel.Token);
		}
		catch (Exception)
		{
		}
	}

	private void Open(string _name, int _b)
	{
		// The \\.\ device-namespace prefix lets Windows open port names such as COM10 and above.
		string portName = string.Format("\\\\.\\{0}", _name);
		try
		{
			mySerialPort = new SerialPort(portName);
			mySerialPort.BaudRate = _b;
			mySerialPort.Parity = Parity.None;
			mySerialPort.StopBits = StopBits.One;
			mySerialPort.DataBits = 8;
			mySerialPort.Open();
			// Later Opens reuse the running task, which reads from whatever port mySerialPort
			// holds at the time.
			if (cancel == null)
			{
				CreateToken();
			}
			WriteCom();
		}
		catch (Exception)
		{
		}
		// Scheduled even when Open failed, so while _bIsDevice is false a port that cannot open
		// counts as not answering and the scan moves on.
		Invoke("CheckComPort", 2f);
	}

	private void CheckComPort()
	{
		if (!_bIsDevice)
		{
			DisconnectComPort();
			_index++;
			// Example: with three ports, after the third fails _index is 3, so the list is rebuilt
			// and scanned again two seconds later.
			if (_index < _comList.Count)
			{
				Open(_comList[_index], _b);
			}
			else
			{
				Invoke("FindComPort", 2f);
			}
		}
		else
		{
			_bIsCheck = true;
			Invoke("CheckWriteCom", 2f);
		}
	}

	public void WriteCom()
	{
		try
		{
			if (mySerialPort != null && mySerialPort.IsOpen)
			{
				if (type == 0)
				{
					mySerialPort.Write("Q\n");
				}
				else
				{
					if (type == 2)
					{
						mySerialPort.Write("{Q}\n");
					}
					else if (type == 1)
					{
						// Probe frame STX, 1, 96, 0, ETX; CheckMessage marks the device found when
						// a reply has 96 at index 2.
						byte[] array = new byte[5]
						{
							2,
							1,
							96,
							0,
							3
						};
						mySerialPort.Write(array, 0, array.Length);
					}
				}
			}
		}
		catch (Exception)
		{
			// A write failure drops the device and restarts the full scan in two seconds.
			_bIsDevice = false;
			_bIsCheck = false;
			DisconnectComPort();
			Invoke("FindComPort", 2f);
		}
	}

	/// <summary>
	/// Sends raw text with no framing; errors and a closed port are ignored.
	/// </summary>
	public void WriteCom(string s)
	{
		try
		{
			if (mySerialPort != null && mySerialPort.IsOpen)
			{
				mySerialPort.Write(s);
			}
		}
		catch (Exception)
		{
		}
	}

	public void WriteCom(byte[] s)
	{
		try
		{
			if (mySerialPort != null && mySerialPort.IsOpen)
			{
				mySerialPort.Write(s, 0, s.Length);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Heartbeat: the ping differs from the probe only for type 1 (97 instead of 96), and
	/// CheckDevice three seconds later finds _bIsCheck set only if a counting frame arrived in
	/// between.
	/// </summary>
	private void CheckWriteCom()
	{
		try
		{
			if (mySerialPort != null && mySerialPort.IsOpen)
			{
				if (type == 0)
				{
					mySerialPort.Write("Q\n");
				}
				else
				{
					if (type == 2)
					{
						mySerialPort.Write("{Q}\n");
					}
					else if (type == 1)
					{
						byte[] array = new byte[5]
						{
							2,
							1,
							97,
							0,
							3
						};
						mySerialPort.Write(array, 0, array.Length);
					}
				}
			}
			_bIsCheck = false;
			Invoke("CheckDevice", 3);
		}
		catch (Exception)
		{
			// CheckDevice runs in one second and, with _bIsCheck false, schedules a rescan.
			_bIsDevice = false;
			_bIsCheck = false;
			DisconnectComPort();
			Invoke("CheckDevice", 1);
		}
	}

	/// <summary>
	/// While replies keep coming the device is pinged every four seconds (1 s here plus 3 s in
	/// CheckWriteCom); one missed window disconnects it and rescans after five seconds.
	/// </summary>
	private void CheckDevice()
	{
		if (!_bIsCheck)
		{
			_bIsDevice = false;
			DisconnectComPort();
			Invoke("FindComPort", 5f);
		}
		else
		{
			Invoke("CheckWriteCom", 1);
		}
	}
}
