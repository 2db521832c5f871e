/*
 * Shows a short message whose label text comes from the "title" entry of its start parameters;
 * null parameters leave the label as it is.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverViewToast : View
{
    public UILabel informationText;
    private Dictionary<string, string> param;

    public override void onStart(Dictionary<string, string> param = null)
    {
        base.onStart();

        this.param = param;

        if (param != null)
        {
            informationText.text = param["title"];
        }
    }
}
