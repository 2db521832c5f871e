/// <summary>
/// Lets observers subscribe to and unsubscribe from a subject's notifications.
/// </summary>
public interface I_Subject {

	void registerObserver(I_Observer o);
	void removeObserver(I_Observer o);
}
