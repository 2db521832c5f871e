/*
 * Describes one view request for the view system: the prefab to load, its view type, a transition
 * direction with overlap, whether back exits it automatically, and optional string parameters. It
 * travels as the payload of EventManager events.
 */
using UnityEngine;
using System.Collections.Generic;

public class ViewData
{
    /// <summary>
    /// View type strings; MainTrigger uses VIEW_TYPE_VIEW and ScreenMain uses VIEW_TYPE_POPUP.
    /// </summary>
    public static string VIEW_TYPE_OVERVIEW = "view_type_overview";
    public static string VIEW_TYPE_VIEW = "view_type_view";
    public static string VIEW_TYPE_TOP_VIEW = "view_type_top_view";

    public static string VIEW_TYPE_POPUP = "view_type_popup";

    public static string DIRECTION_PUSH_LEFT = "push_left";
    public static string DIRECTION_PUSH_RIGHT = "push_right";
    public static string DIRECTION_NONE = "none";

    private string prefabName;
    private string viewType;
    private Dictionary<string, string> param;

    private string direction;
    private int directionOverlap;

    private bool autoExitForBack;

    /// <summary>
    /// All arguments are optional; direction starts at DIRECTION_NONE with overlap 0 until
    /// setDirection is called.
    /// </summary>
    public ViewData(string _prefabName = null, string _viewType = null, bool _autoExitForBack = false)
    {
        prefabName = _prefabName;
        viewType = _viewType;

        direction = DIRECTION_NONE;
        directionOverlap = 0;

        autoExitForBack = _autoExitForBack;
    }

    public string getPrefabName()
    {
        return prefabName;
    }

    public void setViewType(string viewType)
    {
        this.viewType = viewType;
    }

    public string getViewType()
    {
        return viewType;
    }

    public void setDirection(string direction, int overlap)
    {
        this.direction = direction;
        this.directionOverlap = overlap;
    }

    public string getDirection()
    {
        return direction;
    }

    public int getDirectionOverlap()
    {
        return directionOverlap;
    }

    public void setAutoExitForBack(bool isBack)
    {
        autoExitForBack = isBack;
    }

    public bool getAutoExitForBack()
    {
        return autoExitForBack;
    }

    public void setParam(Dictionary<string, string> _param)
    {
        // Keeps the caller's dictionary by reference, so later changes to it are visible here.
        param = _param;
    }

    public Dictionary<string, string> getParam()
    {
        return param;
    }
}
