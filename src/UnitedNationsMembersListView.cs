/*
 * Lists the current United Nations members as flag-and-name items. The whole list is rebuilt only
 * when the resolutions manager hands out a different members list object.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitedNationsMembersListView :UnitedNationsListView
{
    private List<GlobalPlayer> previousMembers;

    #region View and view helpers
    
    public override void UpdateView()
    {
        List<GlobalPlayer> currentMembers = CurrentResolutionManager.CurrentMembers;

        // Compares references, not contents. Adding to or removing from the same list instance
        // triggers no rebuild; only a new list object does.
        if (currentMembers != previousMembers)
        {
            previousMembers = currentMembers;

            ClearView();

            for (int i = 0; i < currentMembers.Count; i++ )
            {
                GameObject memberObject = NGUITools.AddChild(gameObject, listItemPrefab);
                UnitedNationsMemberView memberView = memberObject.GetComponent<UnitedNationsMemberView>();

                if (memberView != null)
                {
                    memberView.UpdateMember(currentMembers[i]);
                }
            }
        }
    }

    #region Helpers
    protected void ClearView()
    {
        UnitedNationsMemberView[] memberList = gameObject.transform.GetComponentsInChildren<UnitedNationsMemberView>();

        for (int i = memberList.Length - 1; i >= 0; i-- )
        {
            // Destroy is deferred to the end of the frame, so the old items still exist while the
            // new ones are added in the same call.
            Destroy(memberList[i].gameObject);
        }
    }
    #endregion Helpers

    #endregion View and view helpers
}
