/// <summary>
/// Connection states that SerialPortManager stores and returns from getStatus.
/// </summary>
public class SerialPortStatus
{
	public enum eType{
		STATUS_ERROR,
		STATUS_IDLE,
		STATUS_SEARCHING,
		STATUS_CONNECTED,
		
		R_MAX,
	}
}
