/*
 * Runs a paged help popup: each time the centering scroll settles, the page number is read from
 * the centered child's name and the matching guide dot is highlighted while the others are dimmed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupHelp : View
{
    public UICenterOnChild centerOnChild;
    public List<UISprite> pageGuideList;

    public override void onStart(Dictionary<string, string> param = null)
    {
        processPageIndex(0);
        centerOnChild.onFinished += onFinishedCenter;
    }

    private void onFinishedCenter()
    {
        // Takes the name from its fifth character on, so a child named "page3" yields page 3; a
        // name without a number there throws a FormatException.
        int pageIndex = System.Convert.ToInt32(centerOnChild.centeredObject.name.Substring(4));
        processPageIndex(pageIndex);
    }

    private void processPageIndex(int index)
    {
        for (int i = 0, maxCount = pageGuideList.Count; i < maxCount; ++i)
        {
            if (i == index)
                pageGuideList[i].spriteName = "help_list_choice";
            else
                pageGuideList[i].spriteName = "help_list_n";
        }
    }

    public void onPressButton()
    {
        SoundManager.getInstance().play(SoundHeader.eMusicType.MUSIC_BUTTON);
    }

    public void onClickButton(GameObject go)
    {
        switch (go.name)
        {
            case "btnClose":
                onExitView();
                break;
        }
    }
}
