/*
 * UpdateMe is empty, so this view only gets the base class's registration, fonts and tooltip
 * handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDemobilization : UiBasicView
{
    public override void UpdateMe()
    {
    }
}
