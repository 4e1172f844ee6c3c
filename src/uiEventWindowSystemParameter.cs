/*
 * Shows one system parameter as a current and a target integer, formatted through a serialized
 * format string, by default "current -> target".
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEventWindowSystemParameter : MonoBehaviour
{
    [SerializeField] private Text valueLabel = null;

    [SerializeField] private string valueFormat = "{0} -> {1}";

    public void LoadValue(int currentValue, int targetValue)
    {
        this.valueLabel.text = string.Format(this.valueFormat, currentValue.ToString(), targetValue.ToString());
    }

}
