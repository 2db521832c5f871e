/*
 * Payload of serial status events: the port involved, which may be null, and whether the search or
 * read loop failed.
 */
using System.IO.Ports;

public class SerialPortInfo
{
	private SerialPort _port;
	private bool _isError;

	public SerialPortInfo(SerialPort port, bool isError=false) {
		_port = port;
		_isError = isError;
	}

	public SerialPort port {
		get{ return _port; }
		set{ _port = value; }
	}

	public bool isError {
		get{ return _isError; }
		set{ _isError = value; }
	}

}
