/*
 * Owns every tutorial container, authored in tutorialsList and indexed by id in Awake.
 * SetCurrentTutorial places a container in one of two slots, the tutorial hint or the info hint,
 * and their setters raise change events only when the reference changes. UI components subscribe
 * to those events to show arrows and lock buttons. Persistent state is each tutorial's DontShow
 * flag plus enableTutorials. It is written through SaveState/LoadState, through the nested
 * TutorialManagerSaveState, and as a PlayerPrefs flag. Awake must run first, because lookups and
 * SaveState use the dictionary it builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

public class TutorialManager : MonoBehaviour, iSaver
{
    /// <summary>
    /// PlayerPrefs key. A stored value above zero reads as true, which becomes enableTutorials and
    /// is also required before an info hint can show.
    /// </summary>
    private const string HIDE_ALL_HINT = "HIDE_ALL_HINT";

    /// <summary>
    /// Built in Awake; null before that, so GetTutorial and SaveState depend on Awake having run.
    /// </summary>
    private Dictionary<string, TutorialContainer> tutorials;

    [field: NonSerialized]
    public event Action<TutorialContainer> OnTutorialHintChange;

    [field: NonSerialized]
    public event Action<TutorialPage> OnTutorialPageChange;

    [field: NonSerialized]
    public event Action<TutorialContainer> OnInfoHintChange;

    public string doYouWantStartTutorialKey = "DO_WANT_START_TUTORIAL";

    [SerializeField]
    private bool enableTutorials = true;

    [HideInInspector]
    [SerializeField]
    private List<TutorialContainer> tutorialsList = new List<TutorialContainer>();

    private TutorialContainer currentTutorialHint;

    private TutorialContainer currentInfoHint;

    public bool EnableTutorials
    {
        // In a tutorial scenario this always returns false, whatever the stored field holds.
        get
        {
            GlobalManager globalManager = GlobalManager.Instance;
            if (globalManager != null && globalManager.Scenario.isTutorial)
            {
                return false;
            }
            return this.enableTutorials;
        }
        set
        {
            // The setter writes PlayerPrefs before the field, so the flag survives even without a
            // save file.
            this.SetHideAllHintsState(value);
            this.enableTutorials = value;
        }
    }

    public List<TutorialContainer> TutorialsList
    {
        get
        {
            return this.tutorialsList;
        }
        set
        {
            this.tutorialsList = value;
        }
    }

    public Dictionary<string, TutorialContainer> Tutorials
    {
        get
        {
            return this.tutorials;
        }
        private set
        {
            this.tutorials = value;
        }
    }

    public TutorialContainer CurrentTutorialHint
    {
        get
        {
            return this.currentTutorialHint;
        }
        private set
        {
            // Compares references: assigning the same container again sends nothing, while
            // clearing to null sends a null notification.
            bool shouldBroadcastEvent = value != this.currentTutorialHint;
            this.currentTutorialHint = value;
            if (shouldBroadcastEvent)
            {
                this.NotifyTutorialHint();
            }
        }
    }

    public TutorialContainer CurrentInfoHint
    {
        get
        {
            return this.currentInfoHint;
        }
        private set
        {
            bool shouldBroadcastEvent = value != this.currentInfoHint;
            this.currentInfoHint = value;
            if (shouldBroadcastEvent)
            {
                this.NotifyInfoHint();
            }
        }
    }

    private bool GetHideAllHintsState()
    {
        // A missing key is created with value 1 and reported as true, so a first run starts with
        // tutorials enabled.
        if (PlayerPrefs.HasKey(HIDE_ALL_HINT))
        {
            return PlayerPrefs.GetInt(HIDE_ALL_HINT) > 0;
        }
        PlayerPrefs.SetInt(HIDE_ALL_HINT, 1);
        return true;
    }

    private void SetHideAllHintsState(bool state)
    {
        if (state)
        {
            PlayerPrefs.SetInt(HIDE_ALL_HINT, 1);
        }
        else
        {
            PlayerPrefs.SetInt(HIDE_ALL_HINT, 0);
        }
    }

    public void ResetAllHintsVisbility()
    {
        // Only non-hint tutorials get DontShow cleared; tutorial hints keep their flags. The
        // FIRST_TIME preference is also reset to 0.
        for (int i = 0; i < this.TutorialsList.Count; i++)
        {
            if (!this.TutorialsList[i].IsTutorialHint)
            {
                this.TutorialsList[i].DontShow = false;
            }
        }

        PlayerPrefs.SetInt("FIRST_TIME", 0);
    }

    public TutorialContainer GetTutorial(string category)
    {
        // Returns null for an unknown id rather than throwing.
        if (this.Tutorials.ContainsKey(category))
        {
            return this.Tutorials[category];
        }
        return null;
    }

    public void SetCurrentTutorial(string tutorialId)
    {
        // Returns early if the id is already shown in either slot, so repeated calls do not
        // re-raise events or move the side menu again.
        if ((this.CurrentTutorialHint != null && this.CurrentTutorialHint.TutorialId == tutorialId)
            || (this.CurrentInfoHint != null && this.CurrentInfoHint.TutorialId == tutorialId))
        {
            return;
        }

        TutorialContainer tutorial = this.GetTutorial(tutorialId);
        if (tutorial != null)
        {
            // Tutorial hints are always shown. Info hints also need EnableTutorials, no DontShow
            // flag and the PlayerPrefs flag. Setting one slot leaves the other unchanged, so both
            // can be filled at once.
            if (tutorial.IsTutorialHint)
            {
                this.CurrentTutorialHint = tutorial;
                this.ToggleSideMenu(tutorial);
            }
            else if (this.EnableTutorials && !tutorial.DontShow && this.GetHideAllHintsState())
            {
                this.CurrentInfoHint = tutorial;
                this.ToggleSideMenu(tutorial);
            }
        }
    }

    public void StartNew()
    {
    }

    public void ClearInfoHint()
    {
        this.CurrentInfoHint = null;
    }

    public void ClearTutorialHint(string tutorialId)
    {
        // Clears only when the id matches, so a stale clear for another tutorial leaves the
        // current hint in place.
        if (this.CurrentTutorialHint != null && CurrentTutorialHint.TutorialId == tutorialId)
        {
            this.CurrentTutorialHint = null;
        }
    }

    public void SaveState(BinaryWriter bw)
    {
        // Format: int count, then a string id and a bool DontShow for each dictionary entry, then
        // a bool enableTutorials. LoadState reads fields in exactly this order.
        bw.Write(this.Tutorials.Count);
        foreach (TutorialContainer tutorial in this.Tutorials.Values)
        {
            bw.Write(tutorial.TutorialId);
            bw.Write(tutorial.DontShow);
        }
        bw.Write(this.enableTutorials);
    }

    public void LoadState(BinaryReader br)
    {
        int count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string text = br.ReadString();
            bool dontShow = br.ReadBoolean();
            // Unknown ids are still read and discarded, which keeps the stream aligned when saved
            // tutorials no longer exist.
            if (this.Tutorials.ContainsKey(text))
            {
                TutorialContainer tutorialContainer = this.Tutorials[text];
                tutorialContainer.DontShow = dontShow;
            }
        }
        // Assigning through the property also writes PlayerPrefs.
        this.EnableTutorials = br.ReadBoolean();
    }

    public void NotifyTutorialHint()
    {
        if (this.OnTutorialHintChange != null)
        {
            // The page notification is sent only when someone listens to hint changes, and only
            // for a hint that has a current page.
            this.OnTutorialHintChange(this.CurrentTutorialHint);
            if (this.CurrentTutorialHint != null && this.CurrentTutorialHint.CurrentPage != null)
            {
                this.NotifyTutorialPageChange(this.CurrentTutorialHint.CurrentPage);
            }
        }
    }

    public void NotifyTutorialPageChange(TutorialPage page)
    {
        // Pages with no arrow ids are not broadcast, so arrows keep whatever state the hint-change
        // event gave them.
        if (this.OnTutorialPageChange != null && page.TutorialArrowId.Count > 0)
        {
            this.OnTutorialPageChange(page);            
        }
    }

    private void ToggleSideMenu(TutorialContainer tutorial)
    {
        // The side menu moves only for tutorials that ask for it, using their SideMenuElementId.
        if (tutorial != null && tutorial.ShowSideMenuPosition)
        {
            ImSideMenu.Instance.TeleportToElement(tutorial.SideMenuElementId);
        }
    }

    private void NotifyInfoHint()
    {
        if (this.OnInfoHintChange != null)
        {
            this.OnInfoHintChange(this.CurrentInfoHint);
        }
    }

    private void Awake()
    {
        // Rebuilt on every Awake. When ids are duplicated, the first container wins, although each
        // container is still localized.
        this.tutorials = new Dictionary<string, TutorialContainer>();
        LanguageManager languageManager = LanguageManager.Instance;
        for (int i = 0; i < this.TutorialsList.Count; i++)
        {
            string tutorialId = this.TutorialsList[i].TutorialId;
            if (!this.tutorials.ContainsKey(tutorialId))
            {
                this.tutorials.Add(tutorialId, this.TutorialsList[i]);
            }

            if (languageManager != null)
            {
                this.TutorialsList[i].LoadLocalization(languageManager);
            }
        }

        // Assigned to the field directly, so PlayerPrefs is not rewritten here.
        this.enableTutorials = this.GetHideAllHintsState();
    }

    public void LoadManageSaveState(TutorialManagerSaveState saveState)
    {
        // A null list still applies EnableTutorials; then only DontShow flags for ids this manager
        // knows are copied.
        this.EnableTutorials = saveState.EnableTutorials;
        List<TutorialContainer> newTutorialsList = saveState.TutorialsList;
        if (newTutorialsList == null)
        {
            return;
        }

        for (int i = 0; i < newTutorialsList.Count; i++)
        {
            TutorialContainer tutorial = this.GetTutorial(newTutorialsList[i].TutorialId);
            if (tutorial != null)
            {
                tutorial.DontShow = newTutorialsList[i].DontShow;
            }
        }
    }

    public TutorialManagerSaveState GetManagerSaveState()
    {
        // Hands out the manager's own list, not a copy, so the state reflects changes made before
        // it is serialized.
        return new TutorialManagerSaveState() 
        {
            EnableTutorials = this.enableTutorials,
            TutorialsList = this.TutorialsList
        };
    }


    /// <summary>
    /// Binary format differs from SaveState: bool enableTutorials first, then count and entries.
    /// Every list entry is written, including duplicate ids.
    /// </summary>
    internal void SaveObject(BinaryWriter writer)
    {
        TutorialManagerSaveState state = new TutorialManagerSaveState();
        state.EnableTutorials = this.enableTutorials;
        state.TutorialsList = this.TutorialsList;
        state.SaveObject(writer);
    }

    /// <summary>
    /// Only parses the state without applying it; pass the result to LoadManageSaveState.
    /// </summary>
    internal TutorialManagerSaveState LoadObject(BinaryReader reader)
    {
        TutorialManagerSaveState state = new TutorialManagerSaveState();
        state.LoadObject(reader);
        return state;
    }

    [Serializable]
    public class TutorialManagerSaveState : ISerializable
    {
        private const string TUTORIALS_STATE = "TUTORIALS_STATE";
        private const string TUTORIALS_COUNT = "TUTORIALS_COUNT";
        /// <summary>
        /// Formatted with the entry index, giving keys such as TUTORIAL_0_ID and TUTORIAL_0_STATE.
        /// </summary>
        private const string TUTORIAL_ID = "TUTORIAL_{0}_ID";
        private const string TUTORIAL_STATE = "TUTORIAL_{0}_STATE";

        public TutorialManagerSaveState()
        {
        }

        /// <summary>
        /// Deserialization constructor. It rebuilds bare containers carrying only id and DontShow,
        /// which are used for id matching in LoadManageSaveState.
        /// </summary>
        public TutorialManagerSaveState(SerializationInfo info, StreamingContext context)
        {
            this.EnableTutorials = info.GetBoolean(TUTORIALS_STATE);
            int tutorialsCount = info.GetInt32(TUTORIALS_COUNT);
            this.TutorialsList = new List<TutorialContainer>();
            for (int i = 0; i < tutorialsCount; i++)
            {
                string iString = i.ToString();
                TutorialContainer tutorial = new TutorialContainer();
                tutorial.TutorialId = info.GetString(string.Format(TUTORIAL_ID, iString));
                tutorial.DontShow = info.GetBoolean(string.Format(TUTORIAL_STATE, iString));
                this.TutorialsList.Add(tutorial);
            }
        }

        public bool EnableTutorials { get; set; }

        public List<TutorialContainer> TutorialsList { get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(TUTORIALS_STATE, this.EnableTutorials);
            // A null list is stored as count 0, and loading then produces an empty list.
            int count = this.TutorialsList != null ? this.TutorialsList.Count : 0;
            info.AddValue(TUTORIALS_COUNT, count);
            for (int i = 0; i < count; i++)
            {
                string iString = i.ToString();
                TutorialContainer tutorial = this.TutorialsList[i];
                info.AddValue(string.Format(TUTORIAL_ID, iString), tutorial.TutorialId);
                info.AddValue(string.Format(TUTORIAL_STATE, iString), tutorial.DontShow);
            }
        }

        public void SaveObject(BinaryWriter writer)
        {
            writer.Write(this.EnableTutorials);
            int count = this.TutorialsList != null ? this.TutorialsList.Count : 0;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                string iString = i.ToString();
                TutorialContainer tutorial = this.TutorialsList[i];
                writer.Write(tutorial.TutorialId);
                writer.Write(tutorial.DontShow);
            }
        }

        public void LoadObject(BinaryReader reader)
        {
            // Reads in the same order SaveObject writes: bool, count, then an id and a flag per
            // entry.
            this.EnableTutorials = reader.ReadBoolean();
            int tutorialsCount = reader.ReadInt32();
            this.TutorialsList = new List<TutorialContainer>();
            for (int i = 0; i < tutorialsCount; i++)
            {
                TutorialContainer tutorial = new TutorialContainer();
                tutorial.TutorialId = reader.ReadString();
                tutorial.DontShow = reader.ReadBoolean();
                this.TutorialsList.Add(tutorial);
            }
        }
    }
}
