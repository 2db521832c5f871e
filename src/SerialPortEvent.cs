/*
 * Event name SerialPortManager raises when a search succeeds or fails, or the connection drops.
 */
using UnityEngine;

public class SerialPortEvent {

	public static string UPDATE_SERIAL_STATUS = "UPDATE_SERIAL_STATUS";

}
