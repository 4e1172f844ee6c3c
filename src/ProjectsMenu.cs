/*
 * Builds the projects menu from the current scenario. It creates one ProgramList child for each
 * national project category and lets that category fill its list. It then stacks the lists
 * vertically and refreshes the scroll view's scrollbars. OnStart must run first, because
 * programLists is filled only through AddProgramLists and RepositionsList lays out only what is
 * already in it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectsMenu : MonoBehaviour {

    public GameObject programListRoot;
    public ProgramList programListPrefab;
    public UIScrollView scrollView;

    public float yPos = 260;
    List<ProgramList> programLists = new List<ProgramList>();

    // Use this for initialization
    public void OnStart()
    {
        scrollView = GetComponent<UIScrollView>();
        Scenario scen = GlobalManager.Instance.Scenario;

        ProjectsDataBase projData = scen.projectsAsset;

        string sssd = string.Format("Project assets in scenario {0} are not set (check field \"Project Asset\" in scenario setup)",scen.scenarioName);
        // If the scenario has no projects asset, no lists are created, but RepositionsList still
        // runs and only updates the scrollbars.
        if (!NullCheck.IsNull(projData, sssd))
        {
            for (int i = 0; i < projData.NationalProjects.ProjetCategories.Count; i++)
            {
                ProgramList currentCategoryList = AddProgramLists();

                projData.NationalProjects.ProjetCategories[i].LoadToGUIList(currentCategoryList);
            }
        }

        RepositionsList();
    }

    public void RepositionsList()
    {
        // Each list's top is placed one full height below the previous list. For example, yPos 260
        // with list heights 100 and 80 puts the lists at y 260 and y 160.
        float yOffset = yPos;
        for (int i = 0; i < programLists.Count; i++)
        {
            programLists[i].transform.localPosition = new Vector3(0,yOffset,0);
            yOffset -= programLists[i].GetHeight();
        }

        scrollView.UpdateScrollbars(true);
    }

    ProgramList AddProgramLists()
    {
        GameObject programListGo = NGUITools.AddChild(programListRoot.gameObject,programListPrefab.gameObject);
        ProgramList programListScr = programListGo.GetComponent<ProgramList>();
        // ProgramMenu is assigned before OnStart, so the list already holds its menu reference
        // while its own setup runs.
        programListScr.ProgramMenu = this;
        programListScr.OnStart();

        programLists.Add( programListScr );
        return programListScr;
    }
}
