/*
 * Opens the main screen without a board and checks the views by what they print. The tests cover
 * the opening texts in both languages, the help popup and its pager, the download and exit
 * buttons, a failed connect and the toast's fade. They also cover top views, removing popups,
 * replacing a screen, managers placed before opening and delayed observer events.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class ViewTests : Scene {
	[Fact]
	public void StartsIdle() {
		Open();
		// Each label or sprite change prints once as parent/name: value, so these lines record the
		// opening state.
		Assert.Contains("ScreenMain/statusText: Idle", Screen());
		Assert.Contains("ScreenMain/statusIcon: state_alarm_red", Screen());
		Assert.Contains("btnConnect/connectText: Connect", Screen());
	}

	[Fact]
	public void StartsInKoreanUnderAKoreanCulture() {
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
		try {
			Open();
		} finally {
			// The culture is restored right after Open, while the Korean texts stay in the printed
			// lines.
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Contains("ScreenMain/statusText: 대기 중", Screen());
		Assert.Contains("btnConnect/connectText: 연결", Screen());
	}

	[Fact]
	public void HelpOpensPagesAndCloses() {
		Open();
		Click("btnHelp");
		Assert.Contains("sound button", Screen());
		Assert.Equal(new[] { "help_list_choice", "help_list_n", "help_list_n" }, Guides());
		Assert.True(Find<View>("ScreenMain").isPause());

		// The parent of Page2 carries the pager, so the click centres on it and the choice moves
		// to the third guide.
		Click("Page2");
		Assert.Equal(new[] { "help_list_n", "help_list_n", "help_list_choice" }, Guides());

		Click("btnClose");
		Assert.Null(GameObject.Find("PopupHelp"));
		Assert.False(Find<View>("ScreenMain").isPause());
	}

	private string[] Guides() {
		List<UISprite> guides = Find<PopupHelp>("PopupHelp").pageGuideList;
		return guides.ConvertAll(s => s.spriteName).ToArray();
	}

	[Fact]
	public void DownloadOpensTheDriverAddress() {
		Open();
		Click("btnDownload");
		Assert.Contains("open http://www.vendor.example/web/moretips/program_download.asp#", Screen());
	}

	[Fact]
	public void ExitQuits() {
		Open();
		Click("btnExit");
		// No wantsToQuit handler returned false, so Quit set hasQuit.
		Assert.True(Player.hasQuit);
	}

	[Fact]
	public void ConnectWithNoBoardShowsTheError() {
		Open();
		// No Board exists in this test, so the search ends in the error.
		Click("btnConnect");
		Assert.Contains("ScreenMain/statusText: Searching", Screen());
		Assert.True(Until(() => Shows("ScreenMain/statusText: Connection error")));
		Assert.Equal("state_alarm_red", Find<UISprite>("statusIcon").spriteName);
		Assert.Equal("Connect", Find<UILabel>("connectText").text);
	}

	[Fact]
	public void ToastFadesInHoldsFadesOutAndGoes() {
		Open();
		ViewData toast = new ViewData("OverViewToast", ViewData.VIEW_TYPE_OVERVIEW);
		toast.setParam(new Dictionary<string, string> { { "title", "Hello" } });
		EventManager.Instance.TriggerEvent(ViewEvents.VIEW_TOAST_ALERT_EVENT, toast);
		Assert.Contains("OverViewToast/informationText: Hello", Screen());

		UIPanel layer = Find<UIPanel>("OverViewManager");
		Run(0.7);
		// 0.7 s in, the layer is part way through its fade-in.
		Assert.InRange(layer.alpha, 0.1f, 0.9f);
		Run(2.5);
		Assert.Equal(1f, layer.alpha);
		Assert.NotNull(GameObject.Find("OverViewToast"));
		// The fade-out ends when the toast is gone and the layer is back at 0.
		Assert.True(Until(() => GameObject.Find("OverViewToast") == null, 4));
		Assert.Equal(0f, layer.alpha);
	}

	[Fact]
	public void TopViewLoadsAndANullNameClearsIt() {
		Open();
		EventManager.Instance.TriggerEvent(ViewEvents.VIEW_CHANGE_EVENT, new ViewData("OverViewToast", ViewData.VIEW_TYPE_TOP_VIEW));
		Assert.Equal("ViewTopManager", GameObject.Find("OverViewToast").transform.parent.name);
		Assert.NotNull(GameObject.Find("ScreenMain"));

		EventManager.Instance.TriggerEvent(ViewEvents.VIEW_CHANGE_EVENT, new ViewData(null, ViewData.VIEW_TYPE_TOP_VIEW));
		Assert.Null(GameObject.Find("OverViewToast"));
	}

	[Fact]
	public void RemoveAllPopupsClosesTheOpenPopups() {
		Open();
		Click("btnHelp");
		// The help popup is asked for again by event; Find returning null afterwards means none
		// was left.
		EventManager.Instance.TriggerEvent(ViewEvents.VIEW_CHANGE_EVENT, new ViewData(MainTrigger.PopupHelp, ViewData.VIEW_TYPE_POPUP));
		EventManager.Instance.TriggerEvent(ViewEvents.VIEW_REMOVE_ALL_POPUP_EVENT, null);
		Assert.Null(GameObject.Find("PopupHelp"));
		Assert.False(Find<View>("ScreenMain").isPause());
	}

	[Fact]
	public void ANewScreenUnderAPopupReplacesTheOldScreen() {
		Open();
		View old = Find<View>("ScreenMain");
		Click("btnHelp");
		EventManager.Instance.TriggerEvent(ViewEvents.VIEW_CHANGE_EVENT, new ViewData(MainTrigger.ScreenMain, ViewData.VIEW_TYPE_VIEW));
		// The overloaded == counts the destroyed screen as null.
		Assert.True(old == null);
		// FindObjectsOfType sees only live objects, so exactly one ScreenMain remains.
		Assert.Single(Object.FindObjectsOfType(typeof(ScreenMain)));
		Assert.NotNull(GameObject.Find("PopupHelp"));
	}

	[Fact]
	public void ManagersAlreadyInTheSceneServe() {
		GameObject managers = new GameObject("Managers");
		// AddComponent calls Awake at once, so these managers are in place before Open.
		managers.AddComponent<EventManager>();
		managers.AddComponent<ObserverManager>();
		managers.AddComponent<SoundManager>();
		managers.AddComponent<SocketManager>();
		managers.AddComponent<SerialPortManager>();
		Open();
		Click("btnHelp");
		Assert.Contains("sound button", Screen());
		Assert.NotNull(GameObject.Find("PopupHelp"));
		Assert.Equal(255, SerialPortManager.getInstance().getSensorInfoList()[0].data);
	}

	[Fact]
	public void ObserverEventsReachViewMainAfterADelay() {
		Open();
		ObserverManager.Instance.callEventData(ObserverData.Type.APP_EXIT, null);
		Player.Frame();
		// One frame is too soon; the event shows up within the next second.
		Assert.DoesNotContain("ViewMain ObserverUpdate:APP_EXIT", Screen());
		Assert.True(Until(() => Shows("ViewMain ObserverUpdate:APP_EXIT"), 1));
	}
}
