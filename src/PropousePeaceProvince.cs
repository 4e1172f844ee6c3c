/*
 * Holds inspector references to a province row's name label and button.
 */
using UnityEngine;

public class PropousePeaceProvince : MonoBehaviour {

    public UILabel prName;
    public UIButton prButton;
}
