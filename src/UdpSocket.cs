/*
 * Announces this machine's IPv4 address on the local network by UDP broadcast. Start picks the
 * address, derives the broadcast address, opens a client on port 1490 with broadcasting enabled,
 * and starts a coroutine. The coroutine sends a JSON object holding the ip immediately and then
 * every ten seconds. A receive loop and a queue drain are also defined, and they share netBuffer
 * under buffer_lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class UdpSocket : Singleton<UdpSocket>
{
    private int _nPort = 1490;

    private UdpClient udpClient;

    private IPEndPoint remoteEP;

    private string _sIP;

    private string _sBroadIP;

    private Thread thread;

    private byte[] rB = new byte[128];

    private object buffer_lock = new object();

    private Queue<string> netBuffer = new Queue<string>();

    private IPEndPoint _boradRemoteEP;

    private WaitForSeconds wait = new WaitForSeconds(10);

    private IEnumerator LoopSendIP;

    private void ThisGetIP()
    {
        _sIP = "127.0.0.1";
        IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
        foreach (var item in hostEntry.AddressList)
        {
            if (item.AddressFamily == AddressFamily.InterNetwork)
            {
                _sIP = item.ToString();
                break;
            }
        }
        _sBroadIP = string.Format("{0}.255", _sIP.Substring(0, _sIP.LastIndexOf('.')));
    }

    private void Start()
    {
        // Any failure here, such as the port already being bound, leaves the component idle with
        // no broadcasts.
        try
        {
            ThisGetIP();
            _boradRemoteEP = new IPEndPoint(IPAddress.Parse(_sBroadIP), _nPort);
            udpClient = new UdpClient(_nPort);
            udpClient.EnableBroadcast = true;
            LoopSendIP = SendLoopThisIP();
            StartCoroutine(LoopSendIP);
        }
        catch (Exception)
        {
        }
    }

    private void OnApplicationQuit()
    {
        try
        {
            StopCoroutine(LoopSendIP);
        }
        catch
        {
        }
        if (thread != null)
        {
            thread.Abort();
        }
        if (udpClient != null)
        {
            udpClient.Close();
        }
    }

    private void ThreadMethod()
    {
        while (true)
        {
            try
            {
                IPEndPoint remoteIPEndPoint = null;
                // Receive blocks until a datagram arrives; errors are swallowed and the loop tries
                // again.
                byte[] bytes = udpClient.Receive(ref remoteIPEndPoint);
                string text = Encoding.ASCII.GetString(bytes);
                // NUL characters are stripped before the text is queued.
                text = text.Replace("\0", string.Empty);

                lock (buffer_lock)
                {
                    netBuffer.Enqueue(text);
                }
                Array.Clear(rB, 0, rB.Length);
            }
            catch { }
        }
    }

    private IEnumerator buffer_update()
    {
        while (true)
        {
            yield return null;
            BufferSystem();
        }
    }

    /// <summary>
    /// buffer_update calls this once per frame; it empties the queue and logs each message.
    /// </summary>
    private void BufferSystem()
    {
        while (netBuffer.Count != 0)
        {
            string buffer = null;
            lock (buffer_lock)
            {
                buffer = netBuffer.Dequeue();
            }
            Debug.Log("server ->" + buffer);
        }
    }

    private void Send(string _sData)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(_sData);
        udpClient.Send(bytes, bytes.Length, _boradRemoteEP);//boradcasting
    }

    private IEnumerator SendLoopThisIP()
    {
        // Built once, so the address sent stays the one found at Start.
        JObject jSend = new JObject()
        {
            { "ip", _sIP },
        };
        Send(jSend.ToString());
        while (true)
        {
            // The cached WaitForSeconds gives a ten-second gap between sends.
            yield return wait;
            Send(jSend.ToString());
        }
    }
}
