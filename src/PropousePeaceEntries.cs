/*
 * Holds inspector references to the button, sprite and two labels of one entry row.
 */
using UnityEngine;

public class PropousePeaceEntries : MonoBehaviour {
 public UIButton selectButton;
 public UISprite selectSprite;
 public  UILabel nameLabel;
 public UILabel soreLabel;
}
