/*
 * Instantiates UI prefabs in two stages under one parent. It picks mobile alternatives where
 * present and moves windows to the canvas their placement asks for. The first stage spawns once,
 * and later calls only show it again. The second stage hides the first and spawns or re-shows its
 * own elements. After every spawn, all objects from both stages are sorted by window type and
 * priority and given matching sibling indexes, and an end-of-frame coroutine adjusts the depth of
 * a few specific windows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UiSpawner : MonoBehaviour
{
  [SerializeField] private Transform spawnPlace;
  [SerializeField] private List<Transform> firstStageSpawnElemnts = new List<Transform>();
  [SerializeField] private List<Transform> secondStageSpawnElemnts = new List<Transform>();

  private List<Transform> firstSpawnedElemnts = new List<Transform>();
  private List<Transform> secondSpawnedElemnts = new List<Transform>();

  /// <summary>
  /// Holds objects from both stages, so each sort orders them all together.
  /// </summary>
  private List<Transform> allListSpawned = new List<Transform>();

  private void SpawnList(List<Transform> spawnList, List<Transform> listToAddSpawned)
  {
    bool isRunningOnMobile = GlobalManager.Instance.IsRunningOnMobile();
    var uiRoot = UnityUiRoot.Instance;

    for (int i = 0; i < spawnList.Count; i++)
    {
      // Null entries in a prefab list are skipped rather than spawned.
      if (spawnList[i] == null)
        continue;

      Transform objectToUse = GetObjectToSpawn(spawnList[i], isRunningOnMobile);
      Transform newObject = Instantiate(objectToUse);
      newObject.SetParent(spawnPlace);
      newObject.transform.localScale = Vector3.one;

      var newObjectRectTransform = newObject.GetComponent<RectTransform>();
      if (newObjectRectTransform != null)
        newObjectRectTransform.anchoredPosition = Vector2.zero;

      var wind = newObject.GetComponent<UiBaseWindow>();
      if (wind != null)
      {
        switch (wind.PlacementType)
        {
          case UiBaseWindow.CanvasPlacement.DEFAULT:
            // Leave in the place
            break;
          case UiBaseWindow.CanvasPlacement.FULLSCREEEN:
            uiRoot.MoveWindowToFullscreenCanvas(newObject.gameObject);
            break;
          case UiBaseWindow.CanvasPlacement.OVERLAY:
            uiRoot.MoveToOverlayCanvas(newObject.gameObject);
            break;
        }
      }

      listToAddSpawned.Add(newObject);
      allListSpawned.Add(newObject);
    }

    // List.Sort is not stable, so elements that compare equal may swap places between sorts. Each
    // index in the sorted list then becomes a sibling index, and later siblings draw on top.
    allListSpawned.Sort(CompareWindowsDepth);

    for (int i = 0; i < allListSpawned.Count; i++)
    {
      allListSpawned[i].SetSiblingIndex(i);
    }

    if (GlobalManager.Instance != null && GlobalManager.Instance.tutorials != null)
      GlobalManager.Instance.tutorials.NotifyTutorialHint();

    // The depth fixes wait until the end of the frame, after the newly spawned objects are in
    // place.
    StartCoroutine(FixDepths());
  }

  /// <summary>
  /// If the prefab has UiElementToSpawn, that component alone decides the result and the
  /// notification-bar alternative is never checked. An alternative is used only on mobile and only
  /// when it is assigned.
  /// </summary>
  private Transform GetObjectToSpawn(Transform orginalPrefab, bool runInMobiel)
  {
    var elementToSpawn = orginalPrefab.GetComponent<UiElementToSpawn>();

    if (elementToSpawn != null)
    {
      if (elementToSpawn.AlternativeMobilePrefab != null && runInMobiel)
      {
        return elementToSpawn.AlternativeMobilePrefab.transform;
      }
      else
      {
        return orginalPrefab;
      }
    }

    var notificationBar = orginalPrefab.GetComponent<UiSideNotificationBar>();

    if (runInMobiel && notificationBar != null && notificationBar.MobileAlternativePrefab != null)
      return notificationBar.MobileAlternativePrefab.transform;

    return orginalPrefab;
  }

  private IEnumerator FixDepths()
  {
    yield return new WaitForEndOfFrame();

    var uiRoot = UnityUiRoot.Instance;
    var contextMenu = uiRoot.ContextViewMenu;
    var buyWindow = uiRoot.UnitBuyWindow;
    var tooltip = uiRoot.Tooltip;
    var circleMenu = uiRoot.StartCircleRoot;
    var optionsWindow = uiRoot.OptionsWindow;
    var popupWindow = uiRoot.PopupWindow;

    // To be behind the buy window used in liberation
    if (contextMenu != null && buyWindow != null)
      contextMenu.transform.SetSiblingIndex(buyWindow.transform.GetSiblingIndex() - 1);

    // To be behind the popup window used in end game
    // This order also fix problem with map controller events that can get mouse input
    if (optionsWindow != null && popupWindow != null)
      optionsWindow.transform.SetSiblingIndex(popupWindow.transform.GetSiblingIndex() - 1);

    // The tooltip is moved to the overlay canvas and placed last, so it draws above its siblings
    // there.
    if (tooltip != null)
    {
      uiRoot.MoveToOverlayCanvas(tooltip.gameObject);
      tooltip.transform.SetAsLastSibling();
    }

    if (circleMenu != null)
      circleMenu.transform.SetAsFirstSibling();
  }

  /// <summary>
  /// Sorting ascending puts non-window elements first, then NotMainWindow, then MainWindow, then
  /// other types, then ImportantMainWindow on top. Same-type pairs, or pairs where either window
  /// forces priority, compare by DisplayPriority instead. Example: NotMainWindow with priority 5
  /// against MainWindow with priority 1 returns -1, but if either forces priority it returns 1.
  /// </summary>
  private int CompareWindowsDepth(Transform firstView, Transform nextView)
  {
    var firstWindow = firstView.GetComponent<UiBaseWindow>();
    var secondWindow = nextView.GetComponent<UiBaseWindow>();

    if (firstWindow != null && secondWindow != null)
    {
      if (firstWindow.WindowType == secondWindow.WindowType
        || firstWindow.GetShouldForceDisplayPriority() || secondWindow.GetShouldForceDisplayPriority())
      {
        return firstWindow.DisplayPriority.CompareTo(secondWindow.DisplayPriority);
      }

      if (firstWindow.WindowType == UiBaseWindow.WindowsType.NotMainWindow &&
        secondWindow.WindowType != UiBaseWindow.WindowsType.NotMainWindow)
      {
        return -1;
      }

      if (firstWindow.WindowType != UiBaseWindow.WindowsType.NotMainWindow &&
        secondWindow.WindowType == UiBaseWindow.WindowsType.NotMainWindow)
      {
        return 1;
      }

      if (firstWindow.WindowType == UiBaseWindow.WindowsType.ImportantMainWindow &&
        secondWindow.WindowType != UiBaseWindow.WindowsType.ImportantMainWindow)
      {
        return 1;
      }

      if (firstWindow.WindowType != UiBaseWindow.WindowsType.ImportantMainWindow &&
        secondWindow.WindowType == UiBaseWindow.WindowsType.ImportantMainWindow)
      {
        return -1;
      }

      if (firstWindow.WindowType == UiBaseWindow.WindowsType.MainWindow &&
        secondWindow.WindowType != UiBaseWindow.WindowsType.MainWindow)
      {
        return -1;
      }

      if (firstWindow.WindowType != UiBaseWindow.WindowsType.MainWindow &&
        secondWindow.WindowType == UiBaseWindow.WindowsType.MainWindow)
      {
        return 1;
      }

      return 0;
    }

    // Elements that are not windows go below the windows, and compare equal among themselves.
    return firstWindow == null ? (secondWindow == null ? 0 : -1) : 1;
  }

  private void SwitchElemntsOnList(List<Transform> listToHide, bool show)
  {
    for (int i = 0; i < listToHide.Count; i++)
    {
      listToHide[i].gameObject.SetActive(show);
    }
  }

  /// <summary>
  /// Elements added after a stage has spawned are never spawned, because SpawnList runs only while
  /// that stage's spawned list is empty.
  /// </summary>
  public void AddFirstStageSpawnElement(Transform element)
  {
    firstStageSpawnElemnts.Add(element);
  }

  public void AddFirstStageSpawnElements(Transform[] elements)
  {
    for (int i = 0; i < elements.Length; i++)
    {
      AddFirstStageSpawnElement(elements[i]);
    }
  }

  public void AddSecondStageSpawnElement(Transform element)
  {
    secondStageSpawnElemnts.Add(element);
  }

  public void AddSecondStageSpawnElements(Transform[] elements)
  {
    for (int i = 0; i < elements.Length; i++)
    {
      AddSecondStageSpawnElement(elements[i]);
    }
  }

  /// <summary>
  /// An empty prefab list leaves the spawned list empty, so every call runs SpawnList again.
  /// </summary>
  public void SpawnFirstStageGui()
  {
    if (firstSpawnedElemnts.Count == 0)
    {
      SpawnList(firstStageSpawnElemnts, firstSpawnedElemnts);
    }
    else
    {
      SwitchElemntsOnList(firstSpawnedElemnts, true);
    }
  }

  public void SpawnSecondStageGui()
  {
    // First-stage objects are hidden before the second stage appears, so the two stages are never
    // shown together through these methods.
    SwitchElemntsOnList(firstSpawnedElemnts, false);

    if (secondSpawnedElemnts.Count == 0)
    {
      SpawnList(secondStageSpawnElemnts, secondSpawnedElemnts);
    }
    else
    {
      SwitchElemntsOnList(secondSpawnedElemnts, true);
    }
  }
}
