/*
 * Provides a process-wide event hub that maps event names to UnityEvents carrying ViewData, found
 * in the scene or created on first use. Callers reach it through Instance, subscribe with
 * StartListening and broadcast with TriggerEvent. A name gets its event object only when the first
 * listener subscribes, so triggering a name nobody has subscribed to does nothing. It also holds
 * the current screen name as a plain shared value.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Concrete subclass of UnityEvent&lt;ViewData&gt; so Unity can serialize and instantiate it as a
/// field type.
/// </summary>
[System.Serializable]
public class UnityEventView : UnityEngine.Events.UnityEvent<ViewData>{};
/// <summary>
/// Event manager.
/// </summary>
public class EventManager : MonoBehaviour
{
    private static EventManager _instance;

    private Dictionary<string, UnityEventView> eventDictionary;

    private string currentScreenName;

    //--------------------------------------------------------------------------
    // Create & Destroy
    //--------------------------------------------------------------------------
    private static object _lock = new object();

    public static EventManager Instance {
        get {
            if (applicationIsQuitting)
                return null;
    
            lock (_lock) {
                if (_instance == null) {
                    // An existing component in the scene wins; only when none is found is a new
                    // GameObject built, kept across scene loads, and initialized.
                    _instance = (EventManager)FindObjectOfType(typeof(EventManager));
    
                    if (FindObjectsOfType(typeof(EventManager)).Length > 0) {
                        _instance.initialize ();
                        return _instance;
                    }
    
                    if (_instance == null) {
                        var singletonObject = new GameObject();
                        _instance = singletonObject.AddComponent<EventManager> ();
                        singletonObject.name = "(singleton) " + typeof(EventManager).ToString ();

                        DontDestroyOnLoad (singletonObject);
    
                        _instance.initialize ();
                    }
                }
    
                return _instance;
            }
        }
    }

    private static bool applicationIsQuitting = false;

    private void initialize()
    {
        // The null check keeps existing subscriptions when initialize runs more than once on the
        // same component.
        if (eventDictionary == null) {
            eventDictionary = new Dictionary<string, UnityEventView>();
        }
    }

    public void StartListening(string eventName, UnityEngine.Events.UnityAction<ViewData> listener)
    {
        UnityEventView thisEvent = null;
        // Reads the singleton's dictionary rather than this one, so calls on any EventManager
        // component share one subscription table.
        if (_instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEventView();
            thisEvent.AddListener(listener);
            _instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public void StopListening(string eventName, UnityEngine.Events.UnityAction<ViewData> listener)
    {
        if (_instance == null)
            return;

        UnityEventView thisEvent = null;
        if (_instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public void TriggerEvent(string eventName, ViewData e)
    {
        UnityEventView thisEvent = null;
        if (_instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke(e);
        }
    }

    public void SetScreenName(string name)
    {
        currentScreenName = name;
    }

    public string GetScreenName()
    {
        return currentScreenName;
    }

    /// <summary>
    /// Lower-case name, so Unity does not call it by itself; it destroys the whole singleton
    /// GameObject at once and clears the static field, so the next Instance access builds a fresh,
    /// empty hub.
    /// </summary>
    public void onDestroy()
    {
        DestroyImmediate(_instance.gameObject);
        _instance = null;
    }
}
