/*
 * Toggles a single cover object. IsShown reads only that object's own active flag, so it stays
 * true even while a parent is inactive.
 */
using UnityEngine;

/// <summary>
/// Full-screen waiting cover shown during loading.
/// </summary>
public class UiWaitingScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject screen;

    public static UiWaitingScreen Instance { get; private set; }

    public bool IsShown
    {
        get { return screen.activeSelf; }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Show()
    {
        screen.SetActive(true);
    }

    public void Hide()
    {
        screen.SetActive(false);
    }
}
