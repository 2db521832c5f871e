/*
 * Finds a serial device that streams eight-word sensor frames, keeps reading them, and writes
 * output port values back. searchSerialPort starts a coroutine that lists candidate ports, opens
 * each at 38400 8N1, and keeps the first one for which readSerialData returns a frame. That frame
 * is parsed into sensorList, and runSerialProcess then reads and parses one frame per Unity frame
 * until a read fails. Connection results reach listeners through TriggerEvent under
 * UPDATE_SERIAL_STATUS. sendData pauses the read loop, writes the bytes packed from
 * outputPortList, then restarts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Concrete subclass of the generic UnityEvent, so listeners get a SerialPortInfo argument; one
/// instance per event name lives in eventDictionary.
/// </summary>
[System.Serializable]
public class UnityEventSerialPort : UnityEvent<SerialPortInfo> { }

public class SerialPortManager : MonoBehaviour {


	private static SerialPortManager _instance;

	private static object _lock = new object();

	private static bool applicationIsQuitting = false;

	private SerialPort serial;

	/// <summary>
	/// A sensor frame holds eight 4-hex-digit words, one per sensor.
	/// </summary>
	private const int MAX_SENSOR_COUNT = 8;

	private List<SensorInfo> sensorList;

	private List<OutputPortInfo> outputPortList;

	private List<string> portNames;

	private string currentPortName;

	private SerialPortStatus.eType serial_status = SerialPortStatus.eType.STATUS_IDLE;

	/// <summary>
	/// Created only when null, so re-running initialize keeps the listeners already registered.
	/// </summary>
	private Dictionary<string, UnityEventSerialPort> eventDictionary = null;

	//물건 중에 COM10 부터는 포트명을 \\\\.\\COM11과 같이 적어야 연결할 수 있다. 

	private IEnumerator runSerialProcessIE=null;

    /// <summary>
    /// The first call caches the instance, so initialize runs once: on an existing scene component,
    /// or on a new one that is kept across scene loads.
    /// </summary>
    public static SerialPortManager getInstance()
    {
        if (applicationIsQuitting)
        {
            return null;
        }

        lock (_lock)
        {
            if (_instance == null)
            {
                _instance = (SerialPortManager)FindObjectOfType(typeof(SerialPortManager));

                if (FindObjectsOfType(typeof(SerialPortManager)).Length > 0)
                {
                    _instance.initialize();

                    return _instance;
                }

                if (_instance == null)
                {
                    GameObject singleton = new GameObject();
                    _instance = singleton.AddComponent<SerialPortManager>();
                    singleton.name = "(singleton) " + typeof(SerialPortManager).ToString();

                    DontDestroyOnLoad(singleton);

                    _instance.initialize();
                }
            }

            return _instance;
        }
    }

	/// <summary>
	/// Resets sensors to their defaults, rebuilds the output ports with their initial values and
	/// sets the status to idle; the serial port itself is left as it is.
	/// </summary>
	private void initialize() {
		if(eventDictionary == null) {
			eventDictionary = new Dictionary<string, UnityEventSerialPort>();
		}

		sensorInit();

		outputPortInit();

		portNames=new List<string>();

		serial_status = SerialPortStatus.eType.STATUS_IDLE;

		runSerialProcessIE=null;
	}

	public void searchSerialPort() {

		// The status changes before the search runs; the outcome arrives later through the status
		// event.
		serial_status = SerialPortStatus.eType.STATUS_SEARCHING;

		StartCoroutine(processPortControl());
	}

	public void stopSerialPort() {
		serial_status = SerialPortStatus.eType.STATUS_IDLE;

		// Stops both the search coroutine and the read loop.
		StopAllCoroutines();

		if(serial!=null && serial.IsOpen) {
			serial.Close();
			serial=null;
		}

	}



	private IEnumerator processPortControl () {


		yield return  new WaitForSeconds(0.1F);

		portNames.Clear();

		// PlatformID values 4 and 6 are Unix and MacOSX, and 128 is the value older Mono used for
		// Unix; on these, only /dev/tty.* device files are tried.
		int p = (int)Environment.OSVersion.Platform;

		if (p == 4 || p == 128 || p == 6)
		{
			string[] ttys = System.IO.Directory.GetFiles("/dev/", "tty.*");

			foreach (string dev in ttys)
			{
				if (dev.StartsWith ("/dev/tty."))
				{
					portNames.Add(dev);
				}
			}
		} else {
			foreach (string port in SerialPort.GetPortNames()){    // 시리얼 포트가 여러개인경우 검색
				portNames.Add(port);
			}
		}

		string hexData=null;

		for(int i=0;i<portNames.Count;i++) {

			yield return  new WaitForSeconds(0.1F);

			currentPortName = portNames[i];

			bool isPort=false;

			// Parses the digits after "COM": "COM12" becomes \\.\COM12, while "COM3" is left as it
			// is.
			if(currentPortName.Contains("COM") && Convert.ToInt32(currentPortName.Substring(currentPortName.IndexOf("COM")+3)) >= 10) {
				currentPortName = "\\\\.\\" + currentPortName;
			}

			print("port:"+currentPortName);

			serial = new SerialPort(currentPortName, 38400);
			
			serial.DataBits = 8;
			serial.Parity = Parity.None;
			serial.StopBits = StopBits.One;
			// With a one-second read timeout, a silent port throws instead of blocking
			// indefinitely.
			serial.ReadTimeout = 1000;

			try {
				serial.Open();
			} catch(Exception e) {

				if(serial!=null) serial.Close();

				print("serial open error");

				currentPortName=null;

				continue;
			}

			try {
				// A single probe byte: a port that opens but sends nothing within the timeout is
				// closed and skipped.
				serial.ReadByte();
			} catch(Exception e) {

				if(serial!=null) serial.Close();

				currentPortName=null;

				continue;
			}

			hexData = readSerialData(serial);

			// A non-empty frame marks the device as found; the port stays open and the search
			// ends.
			if(hexData!=null && hexData.Length>0) {

				TriggerEvent(SerialPortEvent.UPDATE_SERIAL_STATUS, new SerialPortInfo(serial));

				break;			
			}

			print("close port:"+currentPortName);

			serial.Close();
			hexData=null;
			currentPortName=null;
		}


		// hexData is reset after every rejected port, so it is non-null only when the loop broke
		// on a found device; the error event may carry a closed port, or null when no port was
		// listed.
		if(hexData != null) {

			serial_status = SerialPortStatus.eType.STATUS_CONNECTED;

			parseReceivedData(hexData);

			runSerialProcessIE = runSerialProcess();

			StartCoroutine(runSerialProcessIE);

		} else {
			if(serial!=null) serial.Close();

			serial_status = SerialPortStatus.eType.STATUS_ERROR;

			TriggerEvent(SerialPortEvent.UPDATE_SERIAL_STATUS, new SerialPortInfo(serial,true));
		}

	}


	/// <summary>
	/// Discards buffered bytes, then reads up to 32 bytes looking for one whose high nibble is 8.
	/// It then appends 32 more bytes, giving 66 hex digits, and trims the start to the first run of
	/// word channels 8,8,9,9,A,A,B,B. A non-null result therefore holds at least 38 digits, and any
	/// exception, such as a timeout, returns null.
	/// </summary>
	private string readSerialData(SerialPort serial) {
		string readData = string.Empty;

		try {

			serial.DiscardInBuffer();
			serial.DiscardOutBuffer();
			serial.BaseStream.Flush();

			//채널 찾기 (찾다가 8을 발견하면..)

			for(int i=0;i<32; i++) {
				
				readData = serial.ReadByte().ToString("X2");
				
				int first = Convert.ToInt32(readData.Substring(0,1), 16);
				
				if(first == 8) {
					break;
				}
				
				readData = string.Empty;
				
			}

			if(readData.Length == 0) {
				
				readData = null;

				return readData;

			} else {
				
				for(int i=0;i<32; i++) {
					readData += serial.ReadByte().ToString("X2");
				}

				List<int> v_result = new List<int>();

				// Keeps the first hex digit of each 4-digit word: 66 digits give 16 channel
				// values.
				for(int i=0;i<(readData.Length)/4;i++) {
					v_result.Add(Convert.ToInt32(readData.Substring(i*4,1), 16));
				}
				
				// Starts checked are 0-7, so the eight-word pattern always fits inside the 16
				// values.
				for(int i=0;i<v_result.Count-8; i++) {
					
					if(v_result[i] == 8 && v_result[i+1] == 8 && v_result[i+2] == 9 && v_result[i+3] == 9 &&
					   v_result[i+4] == 10 && v_result[i+5] == 10 && v_result[i+6] == 11 && v_result[i+7] == 11
					   ) {
						
						readData = readData.Substring(i*4);
						
						break;
						
					}
					
				}

			}

		}catch(Exception e) {
			readData = null;
		}
		
		return readData;
	}


	private void parseReceivedData(string hexData) {

		for(int i=0;i<MAX_SENSOR_COUNT;i++) {
			// Sensor i reads hex digits i*4 to i*4+3, and the first of these is its channel.
			int channel = Convert.ToInt32(hexData.Substring(i*4,1), 16);
			int order = (Convert.ToInt32(hexData.Substring(i*4+1, 1),16)) & 1;
			// An 8-bit value: the low bit of the second nibble is bit 7, the next two nibbles (a
			// low byte whose top bit is clear) bits 0-6. Example "8135" gives 128|0x35 = 181.
			int data = ((Convert.ToInt32(hexData.Substring(i*4+2,1),16))|order<<3)<<4 | Convert.ToInt32(hexData.Substring(i*4+3,1),16);

			sensorList[i].channel = channel;
			sensorList[i].data = data;
			sensorList[i].hexData = hexData.Substring(i*4, 4);
		}

	}


	//데이터를 읽는 코루틴 
	private IEnumerator runSerialProcess() {

		byte[] inByte = new byte[1];

		while(true) {

			// One frame per Unity frame; each read runs on the main thread and can wait up to the
			// timeout for every byte.
			yield return null;

			if(serial.IsOpen == false) {
				print("error =========");

				serial.Close();

				serial_status = SerialPortStatus.eType.STATUS_ERROR;

				TriggerEvent(SerialPortEvent.UPDATE_SERIAL_STATUS, new SerialPortInfo(serial,true));

				break;
			}

			string hexData = readSerialData(serial);

			// A failed read ends the loop with the port closed and the status set to error;
			// reconnecting needs a new searchSerialPort.
			if(hexData == null) {

				serial.Close();

				serial_status = SerialPortStatus.eType.STATUS_ERROR;

				TriggerEvent(SerialPortEvent.UPDATE_SERIAL_STATUS, new SerialPortInfo(serial,true));

				break;
			}

			parseReceivedData(hexData);

		}

	}


	private void sensorInit() {
		sensorList = new List<SensorInfo>();

		for(int i=0;i<MAX_SENSOR_COUNT;i++) {
			sensorList.Add(new SensorInfo("ff", 0, 255));
		}
	}

	private void outputPortInit() {

		outputPortList = new List<OutputPortInfo>(); 

		// Ten ports in a fixed order; getPortDataAll sends them in this order, two bytes each, 20
		// bytes in all.
		outputPortList.Add(new OutputPortInfo("Motor4", OutputPortData.CHANNEL_MOTOR4, OutputPortData.MOTOR_STOP));
		outputPortList.Add(new OutputPortInfo("Analog5", OutputPortData.CHANNEL_ANALOG5, 255));


		outputPortList.Add(new OutputPortInfo("Analog6", OutputPortData.CHANNEL_ANALOG6, 255));
		outputPortList.Add(new OutputPortInfo("Motor7", OutputPortData.CHANNEL_MOTOR7, OutputPortData.MOTOR_STOP));

		outputPortList.Add(new OutputPortInfo("Motor8", OutputPortData.CHANNEL_MOTOR8, 0));
		outputPortList.Add(new OutputPortInfo("Analog9", OutputPortData.CHANNEL_ANALOG9, 255));
				
		outputPortList.Add(new OutputPortInfo("Digital10", OutputPortData.CHANNEL_DIGITAL10, OutputPortData.DIGITAL_OFF));
		outputPortList.Add(new OutputPortInfo("Digital11", OutputPortData.CHANNEL_DIGITAL11, OutputPortData.DIGITAL_OFF));

		outputPortList.Add(new OutputPortInfo("Digital12", OutputPortData.CHANNEL_DIGITAL12, OutputPortData.DIGITAL_OFF));
		outputPortList.Add(new OutputPortInfo("Digital13", OutputPortData.CHANNEL_DIGITAL13, OutputPortData.DIGITAL_OFF));
	}

	/// <summary>
	/// Discards values set by setPortData; nothing is sent until sendData runs.
	/// </summary>
	public void outputPortReset() {
		outputPortList = null;
		
		outputPortInit();
	}


	public SerialPortStatus.eType getStatus() {
		return serial_status;
	}

	public List<SensorInfo> getSensorInfoList() {
		return sensorList;
	}

	/// <summary>
	/// Does nothing without an open port; otherwise the read loop is replaced by a fresh one after
	/// the write.
	/// </summary>
	public void sendData() {

		if(serial != null && serial.IsOpen) {

			byte[] data = getPortDataAll();

			if(runSerialProcessIE != null) {
				StopCoroutine(runSerialProcessIE);
				runSerialProcessIE=null;
			}

			serial.Write(data, 0, data.Length);

			if(runSerialProcessIE == null) {
				runSerialProcessIE = runSerialProcess();
				
				StartCoroutine(runSerialProcessIE);
			}

		}
	}

	public void setPortData(string portName, int data) {

		// Only the first port with a matching name is updated; an unknown name changes nothing.
		for(int i=outputPortList.Count,j=0;j<i;j++) {
			if(portName == outputPortList[j].name) {
				outputPortList[j].data = data;
				break;
			}
		}
	}


	public byte[] getPortDataAll() {

		byte[] ret;

		string v_result_all = string.Empty;

		for(int i=outputPortList.Count,j=0;j<i;j++) {
			// Each 16-bit word becomes four hex digits, high byte first: 0x4148 yields the bytes
			// 0x41 and 0x48.
			v_result_all += outputPortList[j].hexData.ToString("X4");
		}

		ret = new Byte[v_result_all.Length/2];

		for(int i=0;i<v_result_all.Length/2;i++) {

			ret[i] = Convert.ToByte(v_result_all.Substring(i*2,2),16);

		}

		return ret;

	}



	/// <summary>
	/// Uses the static instance's dictionary, so getInstance must have run first; the first
	/// listener for a name creates its event.
	/// </summary>
	public void StartListening(string eventName, UnityAction<SerialPortInfo> listener)
	{
		UnityEventSerialPort thisEvent = null;
		if( _instance.eventDictionary.TryGetValue(eventName, out thisEvent))
		{
			thisEvent.AddListener(listener);
		}
		else
		{
			thisEvent = new UnityEventSerialPort();
			thisEvent.AddListener(listener);
			_instance.eventDictionary.Add(eventName, thisEvent);
		}
	}
	
	/// <summary>
	/// Quietly does nothing when no instance exists or the name was never registered.
	/// </summary>
	public void StopListening(string eventName, UnityAction<SerialPortInfo> listener)
	{
		if(_instance==null) {
			return;
		}

		UnityEventSerialPort thisEvent = null;
		if(_instance.eventDictionary.TryGetValue(eventName, out thisEvent))
		{
			thisEvent.RemoveListener(listener);
		}
	}
	
	public void TriggerEvent(string eventName, SerialPortInfo e)
	{
		UnityEventSerialPort thisEvent = null;
		// An event name with no listeners is dropped without notice.
		if(_instance.eventDictionary.TryGetValue(eventName, out thisEvent))
		{
			thisEvent.Invoke(e);
		}
	}

	/// <summary>
	/// Stops the read loop, closes the port and clears the static reference; the game object itself
	/// is not destroyed.
	/// </summary>
	public void onDestroy() {

		if(runSerialProcessIE != null) {
			StopCoroutine(runSerialProcessIE);
			runSerialProcessIE=null;
		}

		if(serial!=null) {
			if(serial.IsOpen) {
				serial.Close();
			}
			serial=null;
		}


		_instance=null;
	}

}
