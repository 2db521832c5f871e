/// <summary>
/// Constant codes for output ports: digital on and off levels, motor commands, channel numbers and
/// port name strings. Channel numbers are shared across kinds: 10 serves both Motor4 and Analog5,
/// 11 both Motor7 and Analog6, and 12 both Analog9 and Motor8, while Digital10 and Digital11 share
/// 13 and Digital12 and Digital13 share 14. A channel number alone therefore does not identify a
/// port, but the name strings do.
/// </summary>
internal static class OutputPortData {
	public const int DIGITAL_ON			= 1;
	public const int DIGITAL_OFF		= 0;

	public const int MOTOR_STOP			= 255;
	public const int MOTOR_TURN_RIGHT	= 0;
	public const int MOTOR_TURN_LEFT	= 180;

	public const int CHANNEL_MOTOR4		= 10;
	public const int CHANNEL_MOTOR7		= 11;

	public const int CHANNEL_ANALOG5	= 10;
	public const int CHANNEL_ANALOG6	= 11;
	public const int CHANNEL_ANALOG9	= 12;

	public const int CHANNEL_MOTOR8		= 12;

	public const int CHANNEL_DIGITAL10	= 13;
	public const int CHANNEL_DIGITAL11	= 13;
	public const int CHANNEL_DIGITAL12	= 14;
	public const int CHANNEL_DIGITAL13	= 14;

	public const string PORT_MOTOR4		= "Motor4";
	public const string PORT_MOTOR7		= "Motor7";

	public const string PORT_ANALOG5	= "Analog5";
	public const string PORT_ANALOG6	= "Analog6";
	public const string PORT_ANALOG9	= "Analog9";

	public const string PORT_MOTOR8		= "Motor8";

	public const string PORT_DIGITAL10	= "Digital10";
	public const string PORT_DIGITAL11	= "Digital11";
	public const string PORT_DIGITAL12	= "Digital12";
	public const string PORT_DIGITAL13	= "Digital13";

	public const string PORT_RESET		= "PortReset";
}
