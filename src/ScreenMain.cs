/*
 * Drives the main screen that links a serial device with a local socket server. A successful
 * serial status starts a coroutine that copies sensor values into the device grid and also starts
 * the socket server, while an error stops the server. Socket commands arrive on the main thread
 * and are written to the serial port. Closing the window is intercepted so the app minimizes
 * instead, and the exit button is the way to really quit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

public class ScreenMain : View
{
    private string USB_DRIVER_DOWNLOAD = "http://www.vendor.example/web/moretips/program_download.asp#";

    public UISprite statusIcon;
    public UILabel statusText;
    public UILabel connectText;
    public UIGrid deviceGrid;

    private List<Transform> devicePortList;

    public override void onStart(Dictionary<string, string> param = null)
    {
        // Subscribing here sends every quit request through WantsToQuit, which refuses it.
        Application.wantsToQuit += WantsToQuit;

        // Grid children are indexed by position; processSensorData fills rows 0 to 7 by these
        // indexes.
        devicePortList = deviceGrid.GetChildList();

        statusIcon.spriteName = "state_alarm_red";
        statusText.text = Localization.Get("serial_status_idle");
        connectText.text = Localization.Get("connect");

        SerialPortManager.getInstance();
        SerialPortManager.getInstance().StartListening(SerialPortEvent.UPDATE_SERIAL_STATUS, onSerialStatus);

        SocketManager.getInstance();
        SocketManager.getInstance().StartListening(SocketEvent.SUBSCRIBE_UPDATE_DATA, onSocketInfo);
    }

    private void onSerialStatus(SerialPortInfo info)
    {
        if(!info.isError)
        {
            connectText.text = Localization.Get("disconnect");
            statusIcon.spriteName = "state_alarm_green";
            statusText.text = Localization.Get("serial_status_connected");
            // The coroutine gets the same info object, so it keeps running only while that info
            // reports no error and its port is open.
            StartCoroutine(processSensorData(info));
            SocketManager.getInstance().startServer();
        } else {
            SocketManager.getInstance().stopServer();

            connectText.text = Localization.Get("connect");
            statusIcon.spriteName = "state_alarm_red";
            statusText.text = Localization.Get("serial_status_error");
            StopCoroutine(processSensorData(info));
        }
    }

    private System.Collections.IEnumerator processSensorData(SerialPortInfo info = null)
    {
        yield return new WaitForSeconds(0.1f);

        // Every 0.25 seconds the rows are refreshed from the serial manager's sensor list, as long
        // as this info reports no error and its port stays open.
        while (info != null && !info.isError && info.port.IsOpen)
        {
            int i = 0;
            List<SensorInfo> sensorInfoList = SerialPortManager.getInstance().getSensorInfoList();

            // Sensors 6 and 7 go to rows 6 and 7 as True or False. With i from 2 to 3, i + 4 gives
            // those indexes, and any positive value reads True.
            for (i = 2; i <= 3; ++i)
            {
                devicePortList[i + 4].gameObject.GetComponentsInChildren<UILabel>()[1].text = (sensorInfoList[i + 4].data > 0 ? "True" : "False");
            }

            // Sensors 0 to 5 go to rows 0 to 5 as raw numbers, written into the second UILabel of
            // each row.
            for (i = 0; i <= 5; ++i)
            {
                devicePortList[i].gameObject.GetComponentsInChildren<UILabel>()[1].text = string.Empty + sensorInfoList[i].data;
            }

            yield return new WaitForSeconds(0.25f);
        }

        // Reached when the port closes or reports an error, so the screen shows the error state.
        if(info.isError || !info.port.IsOpen)
        {
            statusIcon.spriteName = "state_alarm_red";
            statusText.text = Localization.Get("serial_status_error");
        }
    }

    private void onSocketInfo(SocketInfo info)
    {
        // "PortReset" is the name SocketManager gives to reset_all. It clears every output before
        // sending, while any other name sets only that one port.
        if (info.portName == "PortReset")
        {
            SerialPortManager.getInstance().outputPortReset();
            SerialPortManager.getInstance().sendData();
        }
        else
        {
            SerialPortManager.getInstance().setPortData(info.portName, info.data);
            SerialPortManager.getInstance().sendData();
        }
    }

    private System.Collections.IEnumerator sendSerialData()
    {
        yield return new WaitForSeconds(0.1f);

        SerialPortManager.getInstance().sendData();
    }

    [DllImport("user32.dll")]
    static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);
    [DllImport("user32.dll")]
    static extern IntPtr GetActiveWindow();
    private void OnMinimizeButtonClick()
    {
        IntPtr hwnd = GetActiveWindow();
        // Passing 2 as nCmdShow asks Windows to show the active window minimized.
        ShowWindow(hwnd, 2);
    }

    bool WantsToQuit()
    {
        OnMinimizeButtonClick();
        print("Player prevented from quitting.");

        // Returning false cancels the quit, so closing the window only minimizes it.
        return false;
    }

    public void onClickButton(GameObject go)
    {
        switch(go.name)
        {
            case "btnConnect":
                // While a search is running, a click does nothing. When idle or failed it starts a
                // search, and when connected it disconnects and stops the socket server.
                if(SerialPortManager.getInstance().getStatus() != SerialPortStatus.eType.STATUS_CONNECTED
                    && SerialPortManager.getInstance().getStatus() != SerialPortStatus.eType.STATUS_SEARCHING)
                {
                    statusIcon.spriteName = "state_alarm_green";
                    statusText.text = Localization.Get("serial_status_search");
                    SerialPortManager.getInstance().searchSerialPort();
                }
                else if (SerialPortManager.getInstance().getStatus() == SerialPortStatus.eType.STATUS_CONNECTED)
                {
                    connectText.text = Localization.Get("connect");
                    statusIcon.spriteName = "state_alarm_red";
                    statusText.text = Localization.Get("serial_status_idle");
                    SerialPortManager.getInstance().stopSerialPort();

                    SocketManager.getInstance().stopServer();
                }
                break;
            case "btnDownload":
                Application.OpenURL(USB_DRIVER_DOWNLOAD);
                break;
            case "btnHelp":
                // Asks the view system, through the shared EventManager, to open the help popup.
                ViewData viewData = new ViewData(MainTrigger.PopupHelp, ViewData.VIEW_TYPE_POPUP);
                EventManager.Instance.TriggerEvent(ViewEvents.VIEW_CHANGE_EVENT, viewData);
                break;
            case "btnExit":
                // Unsubscribing first lets this Quit call go through instead of being cancelled.
                Application.wantsToQuit -= WantsToQuit;
                Application.Quit();

                break;
        }
    }

    public void onPressButton() {
        SoundManager.getInstance().play(SoundHeader.eMusicType.MUSIC_BUTTON);
    }

    public override void onDestroy()
    {
        base.onDestroy();
        StopCoroutine(processSensorData());
        // Listeners are removed before each manager is destroyed, so the managers' event tables no
        // longer call back into this screen.
        SocketManager.getInstance().StopListening(SocketEvent.SUBSCRIBE_UPDATE_DATA, onSocketInfo);
        SocketManager.getInstance().onDestroy();

        SerialPortManager.getInstance().StopListening(SerialPortEvent.UPDATE_SERIAL_STATUS, onSerialStatus);
        SerialPortManager.getInstance().onDestroy();
    }
}
