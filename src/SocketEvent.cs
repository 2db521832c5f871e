/// <summary>
/// Holds the event name string for subscribed data updates.
/// </summary>
public class SocketEvent
{
	public static string SUBSCRIBE_UPDATE_DATA = "SUBSCRIBE_UPDATE_DATA";

}
