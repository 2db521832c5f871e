/*
 * Event name keys for EventManager's dictionary; a trigger reaches listeners only when both use
 * the same string.
 */
using UnityEngine;

/// <summary>
/// View event.
/// </summary>
public class ViewEvents
{
    public static string VIEW_CHANGE_LANGUAGE_EVENT = "view_change_language_event";
    public static string VIEW_SWITCHING_VIEW_EVENT = "view_switching_view_event";
    public static string VIEW_SWITCHING_POPUPVIEW_EVENT = "view_switching_popupview_event";
    public static string VIEW_SWITCHING_OVERVIEW_EVENT = "view_switching_overview_event";
    /// <summary>
    /// Sent by View.onExitView.
    /// </summary>
    public static string VIEW_EXIT_EVENT = "view_exit_event";
    public static string VIEW_EXIT_APPLICATION_EVENT = "view_exit_application_event";
    /// <summary>
    /// Sent by ScreenMain to open the help popup.
    /// </summary>
    public static string VIEW_CHANGE_EVENT = "view_change_event";
    public static string VIEW_OVERVIEW_VISIBLE = "view_overview_visible_event";
    public static string VIEW_OVERVIEW_UNVISIBLE = "view_overview_unvisible_event";
    public static string VIEW_KEYBOARD_ACTIVE = "view_keyboard_active";
    public static string VIEW_KEYBOARD_DEACTIVE = "view_keyboard_deactive";
    /// <summary>
    /// Sent by View.onBackKeyEvent.
    /// </summary>
    public static string VIEW_BACK_KEY_EVENT = "view_back_key_event";
    public static string VIEW_REMOVE_ALL_POPUP_EVENT = "view_remove_all_popup_event";
    public static string VIEW_TOAST_ALERT_EVENT = "view_toast_alert_event";
}
