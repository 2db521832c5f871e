/*
 * Base screen component that tracks a pause flag and reports exits and back presses to the shared
 * EventManager. A view starts paused and becomes active in onStart. onPause and onResume return
 * true when the view was already in that state and false when they changed it.
 */
using UnityEngine;
using System.Collections.Generic;

public class View : MonoBehaviour, I_View
{
    /// <summary>
    /// Starts true, so a view counts as paused until onStart runs, and a fresh view's onPause
    /// returns true.
    /// </summary>
    private bool status_pause = true;

    public virtual void onStart(Dictionary<string, string> param = null)
    {
        status_pause = false;
    }

    public virtual bool onPause(Dictionary<string, string> param = null)
    {
        if (status_pause)
        {
            return true;
        }

        status_pause = true;

        return false;
    }

    public virtual bool onResume(Dictionary<string, string> param = null)
    {
        if (!status_pause)
        {
            return true;
        }

        status_pause = false;

        return false;
    }

    /// <summary>
    /// Destroying a view here only pauses it.
    /// </summary>
    public virtual void onDestroy()
    {
        onPause();
    }

    public void onKeyEvent(int key)
    {
        
    }

    public virtual void onBack()
	{
		
	}

    public void onChangeLanguage(int _lang)
    {
    }

    public bool isPause()
    {
        return status_pause;
    }

    public virtual void onAppPause()
    {
    
    }

    public virtual void onAppResume()
    {
    
    }

    public void onExitApplication()
    {
        onPause();
    }

    public void onExitView(Dictionary<string, string> param = null)
    {
        // Pauses first, then sends VIEW_EXIT_EVENT. The ViewData carries the parameters, or is
        // null when none are given.
        onPause();

        ViewData viewData = null;

        if(param != null)
        {
            viewData = new ViewData();
            viewData.setParam(param);
        }

        EventManager.Instance.TriggerEvent(ViewEvents.VIEW_EXIT_EVENT, viewData);
    }

    public void onBackKeyEvent(Dictionary<string, string> param = null)
    {
        // Same steps as onExitView, but broadcasts VIEW_BACK_KEY_EVENT.
        onPause();

        ViewData viewData = null;

        if (param != null)
        {
            viewData = new ViewData();
            viewData.setParam(param);
        }

        EventManager.Instance.TriggerEvent(ViewEvents.VIEW_BACK_KEY_EVENT, viewData);
    }

    public void onChangeLanguageEvent()
    {

    }

    public void onKeyboardEventActiveNow()
    {

    }

    public void onKeyboardEventActive()
    {

    }

    public void onKeyboardEventDeActive()
    {

    }

    private void onEnterFrameKeyboardActive()
    {

    }

    public void execute()
    {
    
    }
    
    private void onExecute()
    {
    	
    }

    public void onRemove()
    {
        
    }
}
