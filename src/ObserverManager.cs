/*
 * Lazily created singleton component that keeps a list of observers and broadcasts typed events to
 * them. callEventData does not notify at once: it starts a coroutine that waits 0.1 seconds, then
 * calls ObserverUpdate on each non-null observer. Instance must be read before registerObserver or
 * removeObserver, because initialize is what creates the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObserverManager : MonoBehaviour, I_Subject {
	private static ObserverManager _instance;
	
	private static object _lock = new object();
	
	private static bool applicationIsQuitting = false;

	private List<I_Observer> observerList;
	
	private ObserverManager() {}
	
	public static ObserverManager Instance {
		get {
			if(applicationIsQuitting) {
				return null;
			}
			lock(_lock) {
				if(_instance == null) {
					_instance = (ObserverManager) FindObjectOfType(typeof(ObserverManager));
					
					// A manager already in the scene (the first one found, if several) is
					// initialized here, which clears its observer list.
					if( FindObjectsOfType(typeof(ObserverManager)).Length > 0 ) {
						_instance.initialize();
						
						return _instance;
					}
					
					// Reached only when the scene holds no manager; the new object is kept across
					// scene loads.
					if(_instance == null) {
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<ObserverManager>();
						singleton.name = "(singleton) "+ typeof(ObserverManager).ToString();
						
						DontDestroyOnLoad(singleton);
						
						_instance.initialize();
					}
				}
				
				return _instance;
			}
		}
	}
	
	private void initialize() {
		
		observerList = new List<I_Observer>();
		
	}

	public void registerObserver(I_Observer o) {
		
		observerList.Add(o);
		
	}
	
	public void removeObserver(I_Observer o) {
		// Removing an observer that was never registered leaves the list unchanged.
		if(observerList.Count > 0) {
			observerList.Remove(o);
		}
	}
	
	public void callEventData(ObserverData.Type type, ObserverData data) {
		StartCoroutine(notifyObserverEvent(type, data, 0.1f));
	}

	IEnumerator notifyObserverEvent(ObserverData.Type type, ObserverData data, float delayTime) {

		yield return new WaitForSeconds(delayTime);

		notifyObserver(type, data);

	}

	void notifyObserver(ObserverData.Type type, ObserverData data) {
		
		int listSize = observerList.Count;
		I_Observer observer;

		// Walking from the last index down means an observer that removes itself during its update
		// shifts only entries already visited.
		for (int i = listSize-1; 0 <= i; i--) {
			observer = observerList[i];
			if(observer != null) {
				observer.ObserverUpdate(type, data);
			}		
		}
		
	}

	/// <summary>
	/// Destroys the singleton's object at once and clears the static reference, so the next
	/// Instance read finds or builds a fresh manager.
	/// </summary>
	public void onDestroy() {
		DestroyImmediate(_instance.gameObject);
		_instance=null;
	}


}
