/// <summary>
/// Receives a subject's notifications, each tagged with an ObserverData type and payload.
/// </summary>
public interface I_Observer {

	void ObserverUpdate(ObserverData.Type type, ObserverData data);
}
