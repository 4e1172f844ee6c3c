/*
 * Holds the widgets and references for one unit row in a war theatre window: icon, name and count
 * labels, plus and minus buttons, an operation count label and a blink tween. The hidden fields
 * link the row to its unit, theatre, player and the creating or running window. The class defines
 * no behaviour of its own.
 */
using UnityEngine;

public class UnitInTheatre : MonoBehaviour {

    public UITexture icon;
    public UILabel unitName;
    public UILabel unitNumber;
    public UIButton plusBtn;
    public UIButton minusBtn;
    public UILabel unitOperationNumber;

    public TweenAlpha unitLostBlink;

    [HideInInspector]
    public CreateWarTheatreWindow warTheatre;
    [HideInInspector]
    public WarTheatreWindow warTheatreRunning;
    [HideInInspector]
    public MilitaryUnit munit;
    [HideInInspector]
    public WarTheatre theatre;
    [HideInInspector]
    public GlobalPlayer player;
    [HideInInspector]
    public bool canChangeUnitNumber = true;

    string tooltipsText;
}
