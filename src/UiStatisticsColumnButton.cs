/*
 * Column header that cycles a sort direction, shows the matching arrow and raises OnButtonClick
 * with its column and direction; the owning view answers with OnSortEnd, and buttons for other
 * columns reset. On enable it either performs its one default sort or reapplies the direction it
 * had before being disabled.
 */
using UnityEngine;

public class UiStatisticsColumnButton : MonoBehaviour
{
  [SerializeField]
  private GameObject ascendingArrow;
  [SerializeField]
  private GameObject descendingArrow;
  [SerializeField]
  private int columnToSort;
  [SerializeField]
  private bool sortOnEnable;

  public event System.Action<int, bool> OnButtonClick;

  public enum State
  {
    NONE,
    ASCENDING,
    DESCENDING
  }

  public State CurrentState { get; private set; }

  public bool SortOnEnable { get { return sortOnEnable; } }

  private bool DefaultSortDone { get; set; }

  private bool UseDefaultState { get; set; }
  
  public void ButtonClick()
  {
    switch (CurrentState)
    {
      case State.ASCENDING:
        {
          CurrentState = State.DESCENDING;
          break;
        }
      case State.DESCENDING:
        {
          CurrentState = State.ASCENDING;
          break;
        }
      case State.NONE:
        {
          // An unsorted column 0 starts DESCENDING, and any higher column starts ASCENDING.
          if (columnToSort > 0)
          {
            CurrentState = State.ASCENDING;
          }
          else
          {
            CurrentState = State.DESCENDING;
          }
          break;
        }
    }

    HandleClick();
  }

  public void ResetState()
  {
    if (UseDefaultState == false)
    {
      CurrentState = State.NONE;
      ascendingArrow.SetActive(false);
      descendingArrow.SetActive(false);
      return;
    }

    // A remembered direction is re-sent once and the flag is cleared, so a later ResetState clears
    // this button normally.
    if (CurrentState != State.NONE)
    {
      UseDefaultState = false;
      HandleClick();
    }
  }

  public void OnSortEnd(int columnId)
  {
    bool equal = columnId == columnToSort;
    if (equal == false)
    {
      ResetState();
    }
  }

  private void HandleClick()
  {
    bool isAscending = CurrentState == State.ASCENDING;
    ascendingArrow.SetActive(isAscending);
    descendingArrow.SetActive(!isAscending);

    if (OnButtonClick != null)
    {
      OnButtonClick(columnToSort, isAscending);
    }
  }

  private void OnEnable()
  {
    if (SortOnEnable == true &&
        DefaultSortDone == false)
    {
      DefaultSortDone = true;
      ButtonClick();
    }
    else
    {
      // E.g. a button left DESCENDING sets UseDefaultState, and ResetState re-raises OnButtonClick
      // with false, re-sorting the view by its column.
      UseDefaultState = CurrentState != State.NONE;
      ResetState();
    }
  }
}
