/*
 * Virtualised list that keeps all values in ValuesList but positions only a small pool of prefab
 * rows around the visible area. Awake wires the column buttons, creates the first row and measures
 * the row height; OnEnable calls InitializeList once, and FixedUpdate works out the first visible
 * index from the content offset and reloads pooled rows only when that index changes. Setting
 * PreviousFirstVisibleIndex to -1, as RefreshViews, SortValues and OnEnable do, forces a full
 * reload on the next fixed step. Subclasses supply data through InitializeList and AddElement, and
 * ordering through the protected SortValues overload.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiScrollingView<T> : MonoBehaviour
{
  [SerializeField]
  private GameObject rowObjectPrefab;

  [SerializeField]
  private Scrollbar currentScroll;
  [SerializeField]
  private Mask viewMask;

  [SerializeField]
  private RectTransform viewportObject;

  [SerializeField]
  private List<UiStatisticsColumnButton> buttonsList =
    new List<UiStatisticsColumnButton>();

  protected bool ignoreScrollReset;
  private int additionalPool = 10;

  protected List<T> valuesList = new List<T>();

  public event System.Action<int> OnSortEnd;

  protected List<IUiScrollingElement<T>> AvailableObjects { get; set; }

  private Queue<IUiScrollingElement<T>> InvisibleElements { get; set; }

  private int MaxObjectCount { get; set; }

  protected float ObjectHeight { get; private set; }

  protected RectTransform CurrentRect { get; set; }

  private int PreviousFirstVisibleIndex { get; set; }

  private int ObjectsPerPage { get; set; }

  public List<T> ValuesList { get { return valuesList; } }

  protected bool IsInitialized { get; private set; }

  protected bool SortAscending { get; set; }

  private void FixedUpdate()
  {
    RecalculateObjectsPerPage();
    // Content offset divided by row height gives the first visible row, e.g. y 260 with 50-high
    // rows gives 5.
    int firstIndex =
      Mathf.FloorToInt(CurrentRect.localPosition.y / ObjectHeight);
    firstIndex = Mathf.Clamp(firstIndex, 0, ValuesList.Count - 1);
    int lastIndex = Mathf.Clamp(firstIndex + ObjectsPerPage - 1,
      0, ValuesList.Count - 1);

    if (PreviousFirstVisibleIndex == firstIndex && ValuesList.Count != 0)
    {
      return;
    }
    
    // An empty list never takes the early return above, and here the content rect is shrunk to
    // zero height.
    if(ValuesList.Count == 0)
    {
      RecalculateRectSize();
    }

    // The pool spans additionalPool rows on either side with an exclusive end: first 5 and 8 rows
    // per page give last 12, so rows 0 to 21 load when the list holds at least 22 values.
    int firstPoolIndex =
      Mathf.Clamp(firstIndex - additionalPool, 0, ValuesList.Count);
    int lastPoolIndex =
      Mathf.Clamp(lastIndex + additionalPool, 0, ValuesList.Count);

    LoadObjects(firstPoolIndex, lastPoolIndex);
    PreviousFirstVisibleIndex = firstIndex;
  }

  public void RefreshViews()
  {
    PreviousFirstVisibleIndex = -1;
    ResetScroll();
  }

  /// <summary>
  /// Public entry used by the column buttons: sorts, lets every button react through OnSortEnd,
  /// then forces a reload and a scroll reset.
  /// </summary>
  public void SortValues(int sortColumn, bool ascending)
  {
    SortValues(ValuesList, sortColumn, ascending);
    if (OnSortEnd != null)
    {
      OnSortEnd(sortColumn);
    }
    PreviousFirstVisibleIndex = -1;
    ResetScroll();
  }

  protected virtual void SortValues(
    List<T> valuesToSort, int sortColumn, bool ascending)
  {
  }

  protected int GetMaxObjectCount()
  {
    return MaxObjectCount;
  }

  protected string GetRectSize()
  {
    if (CurrentRect == null)
    {
      return string.Empty;
    }

    return string.Format("x:{0} height:{1}", CurrentRect.sizeDelta.x, CurrentRect.rect.height);
  }

  protected void ResetScroll()
  {
    if (currentScroll != null && ignoreScrollReset == false)
    {
      currentScroll.value = 1.0f;
    }
  }
  
  private void LoadObjects(int firstIndex, int lastIndex)
  {
    int objectIndex = 0;
    // Pooled rows are handed out from pool index 0 in order; when the pool runs short,
    // CreateObjects adds one row, and leftover rows are deactivated.
    for (int i = firstIndex; i < lastIndex; i++)
    {
      if (objectIndex >= AvailableObjects.Count)
      {
        CreateObjects(true);
      }

      IUiScrollingElement<T> objectToMove = AvailableObjects[objectIndex];
      SetElementState(objectToMove, true);
      SetObjectPosition(i, objectToMove);
      objectIndex++;
    }

    for (int i = objectIndex; i < AvailableObjects.Count; i++)
    {
      SetElementState(AvailableObjects[i], false);
    }
  }

  private void SetElementState(IUiScrollingElement<T> element, bool isActive)
  {
    var elementGameObj = element.GetRect().gameObject;
    if (elementGameObj.activeSelf != isActive)
    {
      elementGameObj.SetActive(isActive);
    }
  }

  private void SetObjectPosition(int index, 
    IUiScrollingElement<T> objectToMove)
  {
    objectToMove.GetRect().localPosition = GetElementPositionAtIndex(index);
    // LoadObjects never passes an index at or beyond ValuesList.Count, because its end is clamped
    // to that count.
    if (index < ValuesList.Count)
    {
      objectToMove.Index = index;
      objectToMove.LoadElement(ValuesList[index]);
    }
  }

  protected virtual Vector3 GetElementPositionAtIndex(int index)
  {
    // Rows stack downward from the content top: with 50-high rows, index 3 sits at y -150 and
    // index -1 at +50, above the first row.
    return new Vector3(0.0f, -index * ObjectHeight);
  }

  private void SetAvailableObjects(
    int firstVisibleElement, int lastVisibleElement)
  {
    RectTransform maskRect = viewMask.rectTransform;
    float firstElementMinimum =
      GetElementPositionAtIndex(lastVisibleElement).y;
    float firstElementMaximum =
      GetElementPositionAtIndex(firstVisibleElement).y;
    InvisibleElements.Clear();

    for (int i = AvailableObjects.Count - 1; i >= 0; i--)
    {
      IUiScrollingElement<T> element = AvailableObjects[i];
      RectTransform elementRect = element.GetRect();
      float localYPos = elementRect.localPosition.y;
      if (localYPos < firstElementMinimum ||
          localYPos > firstElementMaximum)
      {
        InvisibleElements.Enqueue(element);
      }
    }
  }

  protected int AddElement(T newElement)
  {
    ValuesList.Add(newElement);
    // Content height is row height times value count, e.g. 40 values of 50 give 2000.
    RecalculateRectSize();
    return ValuesList.Count;
  }

  protected void RemoveElement(T element)
  {
    ValuesList.Remove(element);
    RecalculateRectSize();
  }

  protected virtual void RecalculateRectSize()
  {
    if (CurrentRect == null)
    {
      CurrentRect = GetComponent<RectTransform>();
    }

    if (CurrentRect != null)
    {
      int elements = ValuesList.Count;
      CurrentRect.sizeDelta = new Vector2(
        CurrentRect.sizeDelta.x, ObjectHeight * elements);
    }
  }

  private void CreateObjects(bool forceMode = false)
  {
    bool forceCalculation = forceMode;
    do
    {
      GameObject newObject = Instantiate(rowObjectPrefab);
      newObject.transform.SetParent(CurrentRect.transform);
      newObject.transform.localScale = Vector3.one;

      var newElement = newObject.GetComponent<IUiScrollingElement<T>>();
      if (newElement == null)
      {
        break;
      }

      // Sizing runs for the first row or when forced: the row's height is measured, and the page
      // size is the viewport height divided by it, rounded up.
      if (ObjectHeight <= 0.0f || forceCalculation)
      {
        ObjectHeight = newElement.GetRect().sizeDelta.y;
        float viewportHeight = viewportObject.sizeDelta.y;
        // A stretched viewport can report a negative sizeDelta, so the sign is dropped.
        if (viewportHeight < 0)
        {
          viewportHeight *= -1.0f;
        }

        ObjectsPerPage =
          Mathf.CeilToInt(viewportHeight / ObjectHeight);
        MaxObjectCount = ObjectsPerPage + 2 * additionalPool;
        // The cap is limited to the rows already pooled, so on the first pass, with an empty pool,
        // it becomes 0 and the loop ends after one row, e.g. 400/50 gives 8 per page and 28 before
        // the limit; every forced call likewise adds exactly one row.
        MaxObjectCount = Mathf.Min(MaxObjectCount, AvailableObjects.Count);
        forceCalculation = false;
      }

      newElement.GetRect().localPosition =
        GetElementPositionAtIndex(-1);
      AvailableObjects.Add(newElement);
    } while (AvailableObjects.Count < MaxObjectCount);

    if (forceMode == false)
    {
      OnRowsCreated();
    }
  }

  protected virtual void InitializeList()
  {
  }

  protected void OnRowsCreated()
  {
    if (AvailableObjects.Count > 0)
    {
      SortValues(0, false);
    }
  }

  protected virtual void OnEnable()
  {
    // Once initialised, or while GlobalManager is missing, enabling only forces a reload; without
    // a GlobalManager IsInitialized stays false, so a later enable still builds the list.
    if (IsInitialized || GlobalManager.Instance == null)
    {
      PreviousFirstVisibleIndex = -1;
      ResetScroll();
      return;
    }

    RecalculateObjectsPerPage();
    InitializeList();
    IsInitialized = true;
    ResetScroll();

    PreviousFirstVisibleIndex = -1;
  }

  private void RecalculateObjectsPerPage()
  {
    float viewPortHeight = Mathf.Abs(viewportObject.rect.height);
    ObjectsPerPage = Mathf.CeilToInt(viewPortHeight / ObjectHeight);
  }

  protected virtual void Awake()
  {
    MaxObjectCount = 100;
    CurrentRect = GetComponent<RectTransform>();
    CurrentRect.sizeDelta = new Vector2(CurrentRect.sizeDelta.x, 0.0f);
    AvailableObjects = new List<IUiScrollingElement<T>>();
    InvisibleElements = new Queue<IUiScrollingElement<T>>();

    for (int i = 0; i < buttonsList.Count; i++)
    {
      // Each button click sorts this view, and each finished sort is reported back to every button
      // so the others can clear their arrows.
      buttonsList[i].OnButtonClick += SortValues;
      OnSortEnd += buttonsList[i].OnSortEnd;
    }
    CreateObjects();
  }

  protected int CompareFloat(float firstFloat, float nextFloat)
  {
    if (SortAscending == true)
    {
      return nextFloat.CompareTo(firstFloat);
    }

    return firstFloat.CompareTo(nextFloat);
  }

  protected int CompareInt(int firstInt, int nextInt)
  {
    if (SortAscending == true)
    {
      return nextInt.CompareTo(firstInt);
    }

    return firstInt.CompareTo(nextInt);
  }

  protected int CompareString(string firstString, string secondString)
  {
    if (SortAscending == true)
    {
      return secondString.CompareTo(firstString);
    }

    return firstString.CompareTo(secondString);
  }
}
