using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One peace term in the peace negotiation window; the button adds or removes it (province terms
/// open the province choice on the map).
/// </summary>
public class UiPeaceTermRow : MonoBehaviour
{
    public Text termName;
    public Text description;
    public Button termButton;
    public GameObject selectedMark;

    UiPeaceNegotiationWindow window;

    public ProposeOfPeace Term { get; private set; }

    public void Setup(UiPeaceNegotiationWindow negotiationWindow, ProposeOfPeace term)
    {
        window = negotiationWindow;
        Term = term;
    }

    public void Refresh(string name, string text, bool selected, bool selectable)
    {
        termName.text = name;
        description.text = text;
        selectedMark.SetActive(selected);
        termButton.interactable = selectable;
    }

    public void ClickTerm()
    {
        window.ToggleTerm(Term);
    }
}
