/// <summary>
/// Packs one output port into a 16-bit word: the high byte is channel&lt;&lt;4, plus 8 for the
/// second switch group, plus the value's bit 7; the low byte is the value's bits 0-6, so channel 4
/// with data 200 gives 0x4148.
/// </summary>
public class OutputPortInfo
{
	private string _name;

	private int _channel;
	private int _data;

	private int _hexData;

	public OutputPortInfo (string name, int channel, int data)
	{
		_name = name;
		_channel = channel;
		_data = data;
	}

	public string name
	{
		get{return _name;}
	}

	public int data
	{
		set{ _data = value; }
	}

	public int hexData
	{
		get{

            int order = 0;

			switch(_name) {
			case "Motor4":
			case "Analog6":
			case "Motor8":
			case "Digital10":
			case "Digital12":
				break;
			case "Motor7":
			case "Analog5":
			case "Analog9":
			case "Digital11":
			case "Digital13":
				order = 1*8;
				break;
			}

			_hexData = ( (((_channel << 4) | (_data >> 7)) | (order)) << 8) | (_data & 127);

			return _hexData;
		}
	}
}
