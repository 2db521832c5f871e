/*
 * Manages NGUI views as prefabs loaded from Resources onto four child panels: screens, a top bar,
 * stacked popups and a timed toast overlay. EventManager view events drive viewChange, viewExit,
 * removeAllPopup and toastAlertView, which create and destroy instances and call each View's
 * onStart, onPause, onResume and onDestroy. The field current is the view that gets back-key and
 * app pause calls: the top popup while any is open, otherwise the screen. viewList must be filled,
 * for example in initialize, before onStart is called.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ViewMain : MonoBehaviour, I_Observer {
	/// <summary>
	/// Prefab names are appended to this folder, so "Main" loads "Prefabs/UI/Main".
	/// </summary>
	private const string SCREEN_RESOURCE_PATH = "Prefabs/UI/";
	private const string TOP_SCREEN_RESOURCE_PATH = "Prefabs/UI/";
	private const string POPUP_RESOURCE_PATH = "Prefabs/UI/";
	private const string OVERVIEW_RESOURCE_PATH = "Prefabs/UI/";

	protected GameObject viewManager;
	protected GameObject viewTopManager;
	protected GameObject popupViewManager;
	protected GameObject overViewManager;
	protected int language;

	/// <summary>
	/// Nothing in this class adds to viewList; onStart opens its entry at index 0.
	/// </summary>
	protected ArrayList viewList;
	protected bool isViewManager;

	private GameObject current;
	private GameObject currentScreen;
	private ViewData currentViewData;
	/// <summary>
	/// Open popups in opening order; the last entry is the topmost and is current while any remain.
	/// </summary>
	private ArrayList popupList;
	//top UI
	private GameObject topCurrent;
	private GameObject topScreen;
	private ViewData topViewData;
	//overview
	private GameObject overViewCurrent;
	private TweenAlpha overViewTAin;
	private TweenAlpha overViewTAout;



	void Awake() {
		// Temporary empty template: AddChild instantiates one copy per layer under this object,
		// and the template is destroyed once all four exist.
		GameObject screens = new GameObject();
		viewManager = NGUITools.AddChild(gameObject, screens);
		viewManager.name = "ViewManager";
		UIPanel tempPanel = viewManager.AddComponent<UIPanel>();
		// Higher depth draws on top: screens 1, top bar 100, popups 200 and toast overlay 1000.
		tempPanel.depth = 1;
		
		viewTopManager = NGUITools.AddChild(gameObject, screens);
        viewTopManager.name = "ViewTopManager";
		tempPanel = viewTopManager.AddComponent<UIPanel>();
		tempPanel.depth = 100;

		popupViewManager = NGUITools.AddChild(gameObject, screens);
        popupViewManager.name = "PopupViewManager";  
		tempPanel = popupViewManager.AddComponent<UIPanel>();
		tempPanel.depth = 200;

		overViewManager = NGUITools.AddChild(gameObject, screens);
        overViewManager.name = "OverViewManager";  
		tempPanel = overViewManager.AddComponent<UIPanel>();		
		tempPanel.depth = 1000;

		DestroyImmediate(screens);

		setScaleMode();
		getDeviceLanguage();
		
#region view event
		EventManager.Instance.StartListening(ViewEvents.VIEW_SWITCHING_VIEW_EVENT, observerManagerLoaded);
		EventManager.Instance.StartListening(ViewEvents.VIEW_SWITCHING_POPUPVIEW_EVENT, observerManagerLoaded);
		EventManager.Instance.StartListening(ViewEvents.VIEW_CHANGE_EVENT, viewChange);
		EventManager.Instance.StartListening(ViewEvents.VIEW_EXIT_EVENT, viewExit);
		EventManager.Instance.StartListening(ViewEvents.VIEW_BACK_KEY_EVENT, viewBackKey);
		EventManager.Instance.StartListening(ViewEvents.VIEW_REMOVE_ALL_POPUP_EVENT, removeAllPopup);
		EventManager.Instance.StartListening(ViewEvents.VIEW_TOAST_ALERT_EVENT, toastAlertView);
		ObserverManager.Instance.registerObserver(this);
#endregion

		viewList = new ArrayList();
		popupList = new ArrayList();
		// initialize runs last, after both lists exist, so overrides can fill viewList.
		initialize();
	}

	void Update() {
        // Unity also reports the Android back button as Escape; the key goes to the current view
        // only.
        if (Input.GetKeyDown(KeyCode.Escape)){
            onBack();
        }
	}


	protected virtual void initialize() {
	    print("view main");
	}

	protected virtual void setScaleMode() {
	}

	protected virtual void getDeviceLanguage() {
		// Korean maps to 0, and every other system language maps to 1.
		if (Application.systemLanguage == SystemLanguage.Korean) {
			language = 0;
		} else {
			language = 1;
		}
	}

	/// <summary>
	/// Throws if viewList is empty; NeverSleep keeps the display awake while the views run.
	/// </summary>
	public void onStart() {
		isViewManager = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		ViewData VD = viewList[0] as ViewData;
		viewChange(VD);
	}

	private void toastAlertView(ViewData data) {
		if (data.getViewType() != ViewData.VIEW_TYPE_OVERVIEW) {
			return;
		}

		// Any toast still showing is destroyed before the new one loads; a null prefab name stops
		// there.
		if (overViewCurrent != null) {
      		View view = overViewCurrent.GetComponent<View>();
      		view.onDestroy();
      		
			Destroy(overViewCurrent);
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		if (data.getPrefabName() == null) {
			return;
		}

		string path = OVERVIEW_RESOURCE_PATH;
		path += data.getPrefabName(); 
      	overViewCurrent = Resources.Load(path, typeof(GameObject)) as GameObject;
      	overViewCurrent = NGUITools.AddChild(overViewManager, overViewCurrent);
      	
      	View v = overViewCurrent.GetComponent<View>();
      	v.onStart(data.getParam());

		// From and to are set explicitly, so the whole overlay panel fades from 0 to 1 over 1.5 s
		// and then onFinishedTAin starts.
		overViewTAin = TweenAlpha.Begin(overViewManager, 1.5f, 1.0f, 0.0f);
		overViewTAin.from = 0.0f;
		overViewTAin.to = 1.0f;
		overViewTAin.style = UITweener.Style.Once;
		overViewTAin.SetOnFinished(onFinishedTAin);
		
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	private void onFinishedTAin() {	

		// The fade-out on the same panel waits 3 s, so a toast lasts about 6 s: 1.5 s in, 3 s
		// shown, 1.5 s out.
		overViewTAout = TweenAlpha.Begin(overViewManager, 1.5f, 1.0f, 0.0f);
		overViewTAout.from = 1.0f;
		overViewTAout.to = 0.0f;
		overViewTAout.delay = 3.0f;
		overViewTAout.style = UITweener.Style.Once;
		overViewTAout.SetOnFinished(onFinishedTAout);
	}

	private void onFinishedTAout() {
		overViewTAin = null;
		overViewTAout = null;

		if (overViewCurrent != null) {
      		View view = overViewCurrent.GetComponent<View>();
      		view.onDestroy();
      		
			Destroy(overViewCurrent);
			overViewCurrent = null;
		}
	}

	private void viewExit(ViewData data) {
		// With no popup open this does nothing, so exit events never close a screen.
		if (popupList.Count > 0) {
			popupList.Remove(current);
			View view = current.GetComponent<View>();
			view.onDestroy();

			Destroy(current);
			Resources.UnloadUnusedAssets();
			GC.Collect();

			// Example: popups A and then B are open; exiting removes B, current becomes A, and
			// A.onResume receives the exit data's params.
			if (popupList.Count == 0) {
				current = currentScreen;
			} else {
				current = popupList[popupList.Count-1] as GameObject;
			}
			
			Dictionary<string, string> param = null;
			if (data != null) {
				param = data.getParam();
			}

			if (current != null) {
              	View _view = current.GetComponent<View>();
              	_view.onResume(param);
			}
		}	
	}

	private void removeAllPopup(ViewData data) {
		GameObject temp = null;
		// Destroys popups from the topmost down, calling onDestroy on each first.
		for (int i=popupList.Count-1; i>=0; i--) {
			temp = popupList[i] as GameObject;
			View view = temp.GetComponent<View>();
			view.onDestroy();
			Destroy(temp);
		}

		Resources.UnloadUnusedAssets();
		GC.Collect();

		// The list is cleared after the loop so indices stay valid; the screen then resumes with
		// null params.
		popupList.Clear();
		current = currentScreen;

		if (current != null) {
			current.GetComponent<View>().onResume(null);
		}
	}

	private void viewBackKey(ViewData data) {
		onBack();
	}

	public void ObserverUpdate(ObserverData.Type type, ObserverData data) {
		// Notifications are only logged here; no view state changes.
		print("ViewMain ObserverUpdate:"+type);
	}


	private void setTopManagerView(ViewData data) {
		if (data.getViewType() != ViewData.VIEW_TYPE_TOP_VIEW) {
			return;
		}

		if (topCurrent != null && topViewData != null && topViewData.getViewType() == ViewData.VIEW_TYPE_TOP_VIEW) {
			View view = topCurrent.GetComponent<View>();
			view.onDestroy();
			Destroy(topCurrent);
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		// Clearing topViewData makes the next top view skip the destroy step above.
		if (data.getPrefabName() == null) {
			topScreen = null;
			topViewData = null;
			return;
		}

		string path = TOP_SCREEN_RESOURCE_PATH;
		path += data.getPrefabName(); 
      	topCurrent = Resources.Load(path, typeof(GameObject)) as GameObject;
      	topCurrent = NGUITools.AddChild(viewTopManager, topCurrent);
      	
		topScreen = topCurrent;
		topViewData = data;
		View v = topCurrent.GetComponent<View>();
		v.onStart(data.getParam());
	
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	private void viewChange(ViewData data) {
		if (data.getViewType() == ViewData.VIEW_TYPE_TOP_VIEW) {
			setTopManagerView(data);
			return;
		}

		// A screen is destroyed only when a screen replaces a screen; opening a popup keeps the
		// screen underneath.
		if (currentScreen != null && currentViewData != null && currentViewData.getViewType() == ViewData.VIEW_TYPE_VIEW && data.getViewType() == ViewData.VIEW_TYPE_VIEW) {
			View view = currentScreen.GetComponent<View>();
			view.onDestroy();
			Destroy(currentScreen);
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		string path = null;
		GameObject target = null;

		if (data.getViewType() == ViewData.VIEW_TYPE_VIEW) {
			path = SCREEN_RESOURCE_PATH;
			target = viewManager;
		} else {
			path = POPUP_RESOURCE_PATH;
			target = popupViewManager;
		}

		path += data.getPrefabName();
		if (current != null) {
              View _view = current.GetComponent<View>();
              _view.onPause(null);
		}

      	current = Resources.Load(path, typeof(GameObject)) as GameObject;
      	current = NGUITools.AddChild(target, current);

		// Only popup types are pushed; any other type becomes the screen and sets the screen name
		// in EventManager.
		if (data.getViewType() == ViewData.VIEW_TYPE_POPUP) {
			if (popupList.Count > 0) {
				// Each new popup sits 10 above the topmost one: if that popup's panel depth is 5,
				// the new one gets 15. The first popup keeps its prefab depth.
				int tempDepth = ((GameObject)popupList[popupList.Count-1]).GetComponent<UIPanel>().depth;
				current.GetComponent<UIPanel>().depth = tempDepth+10;
			}
			popupList.Add(current);
		} else {
			currentScreen = current;
			currentViewData = data;

			EventManager.Instance.SetScreenName(currentScreen.name);
		}

      	View v = current.GetComponent<View>();
      	v.onStart(data.getParam());

		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	private void observerManagerLoaded(ViewData data) {
		// Each switching event, for either screens or popups, flips this flag; onStart sets it to
		// true.
		if (isViewManager) {
			isViewManager = false;
		} else {
			isViewManager = true;
		}
	}

	/// <summary>
	/// Nothing is notified when no screen is loaded; otherwise the screen is notified, then any
	/// popup above it.
	/// </summary>
	protected virtual void onAppPause() {
		if (currentScreen != null) {
			View _view = currentScreen.GetComponent<View>();
			if (_view != null) {
				_view.onAppPause();	
			}
			if (current != currentScreen) {
				_view = current.GetComponent<View>();
				if (_view != null) {
					_view.onAppPause();	
				}
			}
		}
	}

	/// <summary>
	/// Back goes only to current, so an open popup handles it before the screen does.
	/// </summary>
	protected void onBack() {
		if (current != null) {
	      View _view = current.GetComponent<View>();
	      _view.onBack();
		}
	}

	protected virtual void onAppResume() {
		if (currentScreen != null) {
			View _view = currentScreen.GetComponent<View>();
			if (_view != null) {
				_view.onAppResume();
			}
		}
		if (current != currentScreen) {
			if (current != null) {
				View _view = current.GetComponent<View>();
				if (_view != null) {
					_view.onAppResume();	
				}
			}
		}	
	}
	
	/// <summary>
	/// Unity passes true when the app is suspended and false when it returns.
	/// </summary>
	private void OnApplicationPause(bool paused) {
		if (paused) {
			onAppPause();
		} else {
			onAppResume();
		}
	}
}
