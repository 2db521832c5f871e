/*
 * Runs a small HTTP-style command server on the loopback address, port 9012, so local clients can
 * read sensors and drive outputs. A background thread accepts one connection at a time and reads a
 * single request. It parses the request path into a command and parameters, then either answers a
 * poll at once or puts a write command into a shared queue. A coroutine on the main thread drains
 * that queue every frame under the same lock and fires SUBSCRIBE_UPDATE_DATA to listeners.
 * startServer and stopServer bracket each session, and getInstance must run first because
 * initialize creates the dictionary and the queue.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System;
using System.Text;
using System.Threading;
using System.Collections.Generic;

/// <summary>
/// Socket Manager
/// 소켓 통신 관리
/// </summary>
public class SocketManager : MonoBehaviour
{
    private static SocketManager _instance;
    /// <summary>
    /// Loopback only, so the server accepts connections from this machine alone.
    /// </summary>
    private const string HOST = "127.0.0.1";
    private const int PORT = 9012;

    private Thread tcpListenerThread = null;
    /// <summary>
    /// Written by the listener thread on each accept and read by sendData while a poll is answered;
    /// stopServer closes it.
    /// </summary>
    private TcpClient connectedTcpClient = null;
    private TcpListener server = null;

    //--------------------------------------------------------------------------
    //  Var
    //--------------------------------------------------------------------------
    private Dictionary<string, UnityEventSocket> eventDictionary;
    /// <summary>
    /// Shared between the listener thread, which adds to it, and the main-thread coroutine, which
    /// drains it; both sides lock on the list itself.
    /// </summary>
    private List<SocketInfo> queueSocket;
    private System.Collections.IEnumerator coroutine = null;

    //--------------------------------------------------------------------------
    // Create & Destroy
    //--------------------------------------------------------------------------
    private static object _lock = new object();

    public static SocketManager getInstance()
    {
        if (applicationIsQuitting)
            return null;

        lock (_lock)
        {
            if (_instance == null)
            {
                _instance = (SocketManager)FindObjectOfType(typeof(SocketManager));

                if (FindObjectsOfType(typeof(SocketManager)).Length > 0)
                {
                    _instance.initialize();
                    return _instance;
                }

                if (_instance == null)
                {
                    var singletonObject = new GameObject();
                    _instance = singletonObject.AddComponent<SocketManager>();
                    singletonObject.name = "(singleton) " + typeof(SocketManager).ToString();

                    DontDestroyOnLoad(singletonObject);

                    _instance.initialize();
                }
            }

            return _instance;
        }
    }

    private static bool applicationIsQuitting = false;

    private void initialize()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, UnityEventSocket>();
        }

        // The queue is replaced on every initialize call, unlike the dictionary, which is kept if
        // present.
        queueSocket = new List<SocketInfo>();
    }

    public void startServer()
    {
        // Clearing first drops commands left over from an earlier session so they are not
        // replayed. stopServer is expected between calls, since the fields hold only the newest
        // thread and coroutine.
        queueSocket.Clear();

        serverInit();
    }

    public void stopServer()
    {
        if (tcpListenerThread != null)
        {
            tcpListenerThread.Abort();
            tcpListenerThread = null;
        }

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        // Stopping the listener also ends a blocked AcceptTcpClient with an exception, which
        // serverSocket's outer catch absorbs.
        if (server != null)
        {
            server.Stop();
            server = null;
        }

        if (connectedTcpClient != null)
        {
            connectedTcpClient.Close();
            connectedTcpClient = null;
        }
    }

    private void serverInit()
    {
        tcpListenerThread = new Thread(new ThreadStart(serverSocket));
        // A background thread does not keep the process alive when the app quits.
        tcpListenerThread.IsBackground = true;
        tcpListenerThread.Start();

        // Events are fired from a coroutine so that listeners, which touch Unity objects, run on
        // the main thread.
        coroutine = processServerData();
        StartCoroutine(coroutine);
    }

    private System.Collections.IEnumerator processServerData()
    {
        while (true)
        {
            yield return null;

            // Listeners run while the lock is held, so the listener thread waits on its next
            // enqueue until the batch is done.
            lock (queueSocket)
            if (queueSocket.Count > 0)
            {
                if (queueSocket.Count > 1)
                {
                    // Logged only when more than one command arrived within a single frame.
                    print("3000 queueSocket.Count:" + queueSocket.Count);
                }

                for (int i = 0; i < queueSocket.Count; ++i)
                {
                    SocketInfo info = queueSocket[i];

                    if (_instance != null)
                    {
                        TriggerEvent(SocketEvent.SUBSCRIBE_UPDATE_DATA, info);
                    }
                }

                // Clearing after the loop, still under the lock, means each command in the batch
                // is fired once and then dropped.
                queueSocket.Clear();
            }
        }
    }

    private void serverSocket()
    {
        try
        {
            server = new TcpListener(IPAddress.Parse(HOST), PORT);
            server.Start();

            Byte[] bytes = new Byte[1024];

            // Each connection carries one request: accept, read once, parse, maybe reply, then
            // close.
            while (server != null)
            {
                print("1000");
                connectedTcpClient = server.AcceptTcpClient();
                string outCmd = null;

                if (connectedTcpClient != null)
                {
                    print("2000");
                    try
                    {
                        using (NetworkStream stream = connectedTcpClient.GetStream())
                        {
                            // A single read of up to 1024 bytes is parsed, so only that first
                            // chunk of a request is seen.
                            int rValue = stream.Read(bytes, 0, bytes.Length);

                            if (rValue > 0)
                            {
                                print("3000");
                                var incommingData = new byte[rValue];
                                Array.Copy(bytes, 0, incommingData, 0, rValue);
                                String clientMessage = Encoding.ASCII.GetString(incommingData);

                                // For a request line such as "GET /digitalWrite/10/on HTTP/1.1",
                                // splitting on the first space gives "/digitalWrite/10/on", and
                                // splitting that on '/' gives "", "digitalWrite", "10", "on".
                                var myArr = clientMessage.Split(" "[0])[1].Split("/"[0]);

                                // Index 1 is the command. Removing the first two entries leaves
                                // the parameters, here "10" and "on".
                                outCmd = myArr[1];
                                var myList = new List<string>(myArr);
                                myList.RemoveAt(0);
                                myList.RemoveAt(0);
                                myArr = myList.ToArray();

                                SocketInfo info = new SocketInfo(outCmd, myArr);

                                // parseSocket adds to the queue, so it runs under the queue lock
                                // shared with processServerData.
                                lock (queueSocket)
                                {
                                    parseSocket(info);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A malformed request lands here, such as one with no space, too few path
                        // parts, or a non-numeric value. It is logged, and the connection is still
                        // closed below.
                        print("request error: " + e.Message);
                    }

                    // Closing ends the exchange; for commands other than poll, the client gets no
                    // status or body, only the close.
                    connectedTcpClient.Close();
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Maps a channel number to its output port name, e.g. "10" to "Digital10" and "5" to
    /// "Analog5". Any other channel gives null, and the write command that used it is dropped.
    /// </summary>
    private string getPortName(string port)
    {
        string portName = null;

        switch (port)
        {
            case "10": portName = "Digital10"; break;
            case "11": portName = "Digital11"; break;
            case "12": portName = "Digital12"; break;
            case "13": portName = "Digital13"; break;
            case "5": portName = "Analog5"; break;
            case "6": portName = "Analog6"; break;
            case "9": portName = "Analog9"; break;
        }

        return portName;
    }

    /// <summary>
    /// Builds the poll reply: two digitalRead lines for channels 2 and 3, taken from sensors 6 and
    /// 7, then six analogRead lines for sensors 0 to 5, each ending in a newline. With sensor 6 at
    /// 1, the first line is "digitalRead/2 true".
    /// </summary>
    private string getPollData()
    {
        int i = 0;
        string msg = string.Empty;

        List<SensorInfo> list = SerialPortManager.getInstance().getSensorInfoList();

        for (i = 2; i <= 3; ++i)
        {
            msg += "digitalRead/" + i + " " + (list[i + 4].data > 0 ? "true" : "false") + "\n";
        }

        for (i = 0; i <= 5; ++i)
        {
            msg += "analogRead/" + i + " " + list[i].data + "\n";
        }

        return msg;
    }

    private void parseSocket(SocketInfo info)
    {
        if (info == null)
            return;

        string portName = null;

        switch (info.cmd)
        {
            // Poll is answered at once from the listener thread and never queued.
            case "poll":
                sendData(getPollData());
                break;
            case "digitalWrite":
                print("channel:" + info.param[0] + " value:" + info.param[1]);
                portName = getPortName(info.param[0]);

                if (portName != null)
                {
                    int data = OutputPortData.DIGITAL_OFF;

                    // Only the two listed on values switch the port on; any other value turns it
                    // off.
                    if (info.param[1] == "on" || info.param[1] == "켜기")
                        data = OutputPortData.DIGITAL_ON;

                    info.portName = portName;
                    info.data = data;
                    queueSocket.Add(info);
                }
                break;
            case "analogWrite":
                print("channel:" + info.param[0] + " value:" + info.param[1]);
                portName = getPortName(info.param[0]);

                if (portName != null)
                {
                    info.portName = portName;
                    // A non-numeric value throws here, and the command is not queued.
                    info.data = Convert.ToInt32(info.param[1]);
                    queueSocket.Add(info);
                }
                break;
            case "servoMotor":
                print("angle:" + info.param[0]);
                info.portName = "Motor8";
                info.data = Convert.ToInt32(info.param[0]);
                queueSocket.Add(info);
                break;
            case "dcMotor":
                print("direct:" + info.param[0] + " value:" + info.param[1]);

                // Left maps to Motor4 and right to Motor7, and the three recognized actions give
                // stop, right turn and left turn. An unrecognized direction or action leaves
                // portName and data as SocketInfo's constructor set them, yet the command is still
                // queued.
                if (info.param[0] == "left" || info.param[0] == "왼쪽")
                {
                    if (info.param[1] == "stop" || info.param[1] == "정지")
                    {
                        info.portName = "Motor4";
                        info.data = OutputPortData.MOTOR_STOP;
                    }
                    else if (info.param[1] == "clockwise" || info.param[1] == "시계방향")
                    {
                        info.portName = "Motor4";
                        info.data = OutputPortData.MOTOR_TURN_RIGHT;
                    }
                    else if (info.param[1] == "anticlockwise" || info.param[1] == "반시계방향")
                    {
                        info.portName = "Motor4";
                        info.data = OutputPortData.MOTOR_TURN_LEFT;
                    }
                }
                else if (info.param[0] == "right" || info.param[0] == "오른쪽")
                {
                    if (info.param[1] == "stop" || info.param[1] == "정지")
                    {
                        info.portName = "Motor7";
                        info.data = OutputPortData.MOTOR_STOP;
                    }
                    else if (info.param[1] == "clockwise" || info.param[1] == "시계방향")
                    {
                        info.portName = "Motor7";
                        info.data = OutputPortData.MOTOR_TURN_RIGHT;
                    }
                    else if (info.param[1] == "anticlockwise" || info.param[1] == "반시계방향")
                    {
                        info.portName = "Motor7";
                        info.data = OutputPortData.MOTOR_TURN_LEFT;
                    }
                }

                queueSocket.Add(info);
                break;
            case "reset_all":
                // ScreenMain checks for this name to reset every output port.
                info.portName = "PortReset";
                queueSocket.Add(info);
                break;
            default:
                // Unknown commands are only logged: nothing is queued and no reply is sent.
                print("default ======");
                print("default ==========================: " + info.cmd);
                break;
        }
    }

    private void RemoveAt<T>(ref T[] arr, int index)
    {
        for (int i = index; i < arr.Length - 1; i++)
        {
            arr[i] = arr[i + 1];
        }

        Array.Resize(ref arr, arr.Length - 1);
    }

    public void sendData(string data)
    {
        // Called by parseSocket during a poll, while that request's connection is still open; with
        // no connected client it writes nothing.
        if (connectedTcpClient != null && connectedTcpClient.Connected)
        {
            NetworkStream stream = connectedTcpClient.GetStream();

            if (stream != null)
            {
                string LINE_SEPERATOR = "\r\n";
                string msg = "HTTP/1.1 200 OK" + LINE_SEPERATOR;
                msg += "Content-Type: text/html; charset=ISO-8859-1" + LINE_SEPERATOR;
                // The wildcard CORS header lets browser pages from any origin read the reply.
                msg += "Access-Control-Allow-Origin: *" + LINE_SEPERATOR;
                // A blank line ends the header; the body, if any, follows with a trailing CRLF.
                msg += LINE_SEPERATOR;

                if (data != null && data.Length > 0)
                {
                    msg += data + LINE_SEPERATOR;
                }

                Byte[] sendBytes = System.Text.Encoding.UTF8.GetBytes(msg);
                stream.Write(sendBytes, 0, sendBytes.Length);
            }
        }
    }

    //--------------------------------------------------------------------------
    // Event
    //--------------------------------------------------------------------------
    public void StartListening(string eventName, UnityEngine.Events.UnityAction<SocketInfo> listener)
    {
        UnityEventSocket thisEvent = null;
        // Subscriptions live in the singleton's dictionary; the first listener for a name creates
        // its UnityEventSocket.
        if (_instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEventSocket();
            thisEvent.AddListener(listener);
            _instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public void StopListening(string eventName, UnityEngine.Events.UnityAction<SocketInfo> listener)
    {
        if (_instance == null)
            return;

        UnityEventSocket thisEvent = null;
        if (_instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public void TriggerEvent(string eventName, SocketInfo e)
    {
        UnityEventSocket thisEvent = null;
        if (_instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke(e);
        }
    }

    public void onDestroy()
    {
        stopServer();

        // Destroys only this component and leaves the singleton GameObject in place; clearing the
        // static lets getInstance build a new manager.
        Destroy(_instance);
        _instance = null;
    }
}
