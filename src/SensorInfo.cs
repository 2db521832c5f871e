/// <summary>
/// Mutable record of one sensor's channel, decoded value and raw four hex digits; the defaults
/// "ff", 0 and 255 remain until the first frame is parsed.
/// </summary>
public class SensorInfo
{
	private int _channel;
	private int _data;
	private string _hexData;

	public SensorInfo(string hexData="ff", int channel=0, int data=255) {
		_hexData = hexData;
		_channel = channel;
		_data = data;
	}

	public string hexData {
		get{ return _hexData; }
		set{ _hexData = value; }
	}
	
	public int data {
		get{ return _data; }
		set{ _data = value; }
	}

	public int channel {
		get{ return _channel; }
		set{ _channel = value; }
	}
}
