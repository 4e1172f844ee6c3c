using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One operation in the running theatre window: its name, picture and the advantage of the
/// player's forces; the button starts it.
/// </summary>
public class UiTheatreOperationRow : MonoBehaviour
{
    public Text operationName;
    public Text advantage;
    public Image picture;
    public Button startButton;

    UiRunningTheatreView window;

    public Operation CurrentOperation { get; private set; }

    public void Setup(UiRunningTheatreView theatreWindow, Operation operation)
    {
        window = theatreWindow;
        CurrentOperation = operation;
        operationName.text = operation.interialName;
        picture.sprite = operation.GetRandomGraphic();
    }

    public void Refresh(float forcesRatio)
    {
        Color color;
        advantage.text = GlobalManager.Instance.war.operationAdvantage.GetAdvantageDescription(forcesRatio, out color);
        advantage.color = color;
        startButton.interactable = !window.IsLocked;
    }

    public void ClickStart()
    {
        window.StartOperation(CurrentOperation);
    }
}
