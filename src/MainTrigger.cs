/*
 * Sets up the app's entry view and localization on top of ViewMain: it queues ScreenMain as the
 * first view before starting, and loads localization text from a CSV resource.
 */
using UnityEngine;

public class MainTrigger : ViewMain
{
    public const string ScreenMain = "ScreenMain";
    public const string PopupHelp = "PopupHelp";

    public GameObject _root;
    public GameObject _camera;

    protected override void initialize()
    {
        viewList.Add(new ViewData(ScreenMain, ViewData.VIEW_TYPE_VIEW));

        onStart();
    }

    protected override void setScaleMode()
    {
        base.setScaleMode();
    }

    protected override void getDeviceLanguage()
    {
        base.getDeviceLanguage();

        TextAsset tAsset = Resources.Load("Locale/UnityLocalization", typeof(TextAsset)) as TextAsset;

        Localization.LoadCSV(tAsset);
        // Indexes knownLanguages with the inherited language value, so that value must be below
        // the number of languages in the CSV.
        Localization.language = Localization.knownLanguages[language];
    }

    protected override void onAppPause()
    {
        base.onAppPause();
    }

    protected override void onAppResume()
    {
        base.onAppResume();
    }
}
