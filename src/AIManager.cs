/*
 * Builds and tracks per-country AI controllers from editable behaviour assets. InitializeAI gives
 * each non-human country named by an AiSettingsObjects entry a new AIPlayer, whose normal and war
 * handler lists are per-player copies of that asset's handlers. If enabled, it then gives a
 * default asset to the countries still unassigned, and attaches the PlayerAi behaviours to the
 * human player without starting their updates. Controllers made by AddNewAI or SetAIBehaviour are
 * tracked in aiPlayers until RemoveAI drops them. Helper methods create and copy behaviour assets,
 * and CopyOldSystemToNewSystem rebuilds AiSettingsObjects from the serialized AIBehaviour data.
 */
using System.Collections.Generic;
using UnityEngine;

// This class manages all subclasses of AIPlayer..
[System.Serializable]
public class AIManager : MonoBehaviour
{
    /// <summary>
    /// AddNewAI's switch handles only this value, so any other value leaves newAI null and nothing
    /// is added.
    /// </summary>
    public enum AIType { NEUTRAL }

    [HideInInspector]
    public AIPlayer riotAI;
    [HideInInspector]
    public AIPlayer terroristsAI;

    /// <summary>
    /// Controllers created by AddNewAI and SetAIBehaviour are appended here, and RemoveAI takes
    /// them out again.
    /// </summary>
    [HideInInspector]
    public List<AIPlayer> aiPlayers = new List<AIPlayer>();
    /// <summary>
    /// Old-format behaviours; CopyOldSystemToNewSystem converts each one into an AIBehaviourObject
    /// appended to AiSettingsObjects.
    /// </summary>
    [HideInInspector]
    public List<AIBehaviour> aiSettings = new List<AIBehaviour>();
    [SerializeField]
    private List<AIBehaviourObject> aiSettingsObjects = new List<AIBehaviourObject>();
    [SerializeField]
    private List<AIBehaviourObject> playerAi = new List<AIBehaviourObject>();

    /// <summary>
    /// This and terrorismAIBehaviour are converted into the matching object fields by
    /// CopyOldSystemToNewSystem, which destroys any previous object first.
    /// </summary>
    [HideInInspector]
    public AIBehaviour riotAIBehaviour = new AIBehaviour("Riot AI");
    [HideInInspector]
    public AIBehaviourObject riotAIBehaviourObject;
    [HideInInspector]
    public AIBehaviour terrorismAIBehaviour = new AIBehaviour("Terrorists AI");
    [HideInInspector]
    public AIBehaviourObject terrorismAIBehaviourObject;

    [HideInInspector]
    public string defaultAIname;
    /// <summary>
    /// Index into AiSettingsObjects; InitializeAI and GetDefaultBehaviour use it only when it is
    /// below Count.
    /// </summary>
    [HideInInspector]
    public int defaultAIIndex = 0;
    [HideInInspector]
    public bool useDefaultAI = false;

    [HideInInspector]
    public bool isAIEditorVisible = true;

    /// <summary>
    /// Template cloned for every new behaviour asset.
    /// </summary>
    [SerializeField]
    private AIBehaviourObject emptyAIPrefab;
    /// <summary>
    /// Template cloned as the host GameObject of each runtime AIPlayer in SetAIBehaviour.
    /// </summary>
    [SerializeField]
    private GameObject emptyPrefab;
    [SerializeField]
    private Scenario scenario;

    public List<AIBehaviourObject> PlayerAi { get { return playerAi; } set { playerAi = value; } }
    public List<AIBehaviourObject> AiSettingsObjects { get { return aiSettingsObjects; } private set { aiSettingsObjects = value; } }
    public bool IsPlayerAiVisible { get; set; }

    public AIBehaviourObject EmptyAIPrefab => emptyAIPrefab;
    public GameObject EmptyPrefab => emptyPrefab;
    public Scenario CurrScenario { get => scenario; set => scenario = value; }
    /// <summary>
    /// Reads through CurrScenario, so the scenario must be assigned before this is used.
    /// </summary>
    public GameData GameData { get { return CurrScenario.gameData; } }

    public void AddNewAI(GlobalPlayer player, AIType aiType)
    {
        AIPlayer newAI = null;

        switch (aiType)
        {
            case AIType.NEUTRAL:
                newAI = new AINeutral(player);
                break;
        }

        if (newAI != null)
        {
            // The player gets the controller, the controller starts updating, and the manager
            // tracks it, so RemoveAI can later undo all three.
            player.AIController = newAI;
            newAI.AddToUpdate();
            aiPlayers.Add(newAI);
        }
    }

    public void InitializeAI(Scenario currentScenario, CountriesProvider countriesProvider, bool isGameLoad)
    {
        // Initialize all AI..
        GlobalPlayer humanPlayer = GlobalManager.Instance.Player;
        string humanCountryId = humanPlayer.Country.id;
        // Pool of unassigned non-human country ids. For example, with countries A, B and C and the
        // human on A, the pool starts as B and C; if an asset lists B, only C is left for the
        // default pass.
        List<string> allCountriesWithoutHumanPlayer = new List<string>();
        for (int i = 0; i < GlobalManager.Instance.Scenario.countries.Count; i++)
        {
            if (GlobalManager.Instance.Scenario.countries[i].id != humanCountryId)
            {
                allCountriesWithoutHumanPlayer.Add(GlobalManager.Instance.Scenario.countries[i].id);
            }
        }
        List<string> defaultProjects = currentScenario.defaultProjects;
        List<string> ignoreDefaultProjectsForAiNames = currentScenario.AiNamesForDefaultProjects;
        for (int i = 0; i < AiSettingsObjects.Count; i++)
        {
            // This could be true only for new game..
            bool implementDefaultProjects = isGameLoad == false && ignoreDefaultProjectsForAiNames.Contains(AiSettingsObjects[i].name);
            for (int j = 0; j < AiSettingsObjects[i].countryNames.Count; j++)
            {
                // Ids missing from the pool, meaning the human's country or one taken by an
                // earlier asset, are skipped, so the first asset that lists a country wins.
                if (allCountriesWithoutHumanPlayer.Contains(AiSettingsObjects[i].countryNames[j]))
                {
                    if (implementDefaultProjects)
                    {
                        // Projects are applied only when the provider returns a player for the id.
                        GlobalPlayer player = countriesProvider.GetPlayerFromCountryId(AiSettingsObjects[i].countryNames[j]);
                        // player could be null (not initialized probably)..
                        if (player != null)
                        {
                            player.ImplementProjectsOnStart(defaultProjects);
                        }
                    }
                    // Only pooled ids get here and the human's id is never pooled, so activateAi
                    // is true.
                    SetAIBehaviour(AiSettingsObjects[i].countryNames[j], AiSettingsObjects[i], AiSettingsObjects[i].countryNames[j] != humanCountryId);
                    // Removing the id keeps later assets and the default pass from assigning this
                    // country again.
                    allCountriesWithoutHumanPlayer.Remove(AiSettingsObjects[i].countryNames[j]);
                }
            }
        }

        // The default behaviour fills every country that is still unassigned, but only when
        // enabled and the index is in range.
        if (useDefaultAI && defaultAIIndex < AiSettingsObjects.Count)
        {
            AIBehaviourObject defBehaviour = AiSettingsObjects[defaultAIIndex];
            if (defBehaviour != null)
            {
                for (int i = 0; i < allCountriesWithoutHumanPlayer.Count; i++)
                {
                    SetAIBehaviour(allCountriesWithoutHumanPlayer[i], defBehaviour, allCountriesWithoutHumanPlayer[i] != humanCountryId);
                }
            }
        }

        LanguageManager langManager = LanguageManager.Instance;
        for (int i = 0; i < PlayerAi.Count; i++)
        {
            // The human player is passed in directly and activateAi is false, so these controllers
            // exist for the human side but are not added to updates.
            AIPlayer aiPlayer = SetAIBehaviour(humanCountryId, PlayerAi[i], false, humanPlayer);
            if (aiPlayer != null)
            {
                // No need to activate player AI..
                if (string.IsNullOrEmpty(PlayerAi[i].TooltipKey) == false)
                    aiPlayer.AiSettingName = langManager.GetValue(PlayerAi[i].TooltipKey);
                aiPlayer.AiSettingIcon = PlayerAi[i].IconSprite;
            }
        }

        // Call after AI behaviours are set..
        humanPlayer.LoadAiComponents();
    }

    /// <summary>
    /// Instantiate clones the whole asset hierarchy; the clone becomes a child of this manager and
    /// joins AiSettingsObjects.
    /// </summary>
    public void CreateCopy(AIBehaviourObject source)
    {
        AIBehaviourObject newAIObj = Instantiate<AIBehaviourObject>(source);
        newAIObj.name = string.Format("{0} (copy)", source.name);
        newAIObj.transform.parent = transform;
        AiSettingsObjects.Add(newAIObj);
    }

    public void CreateNewAiBehaviourObject(string name)
    {
        CreateNewAiBehaviourObject(name, AiSettingsObjects);
    }

    /// <summary>
    /// Lets callers add the new asset to any list, such as PlayerAi, rather than AiSettingsObjects.
    /// </summary>
    public void CreateNewAiBehaviourObject(string name, List<AIBehaviourObject> aiList)
    {
        AIBehaviourObject newAIObj = Instantiate<AIBehaviourObject>(EmptyAIPrefab);
        newAIObj.name = name;
        newAIObj.transform.parent = transform;
        aiList.Add(newAIObj);
    }

    /// <summary>
    /// Returns null when the index is outside AiSettingsObjects.
    /// </summary>
    public AIBehaviourObject GetDefaultBehaviour()
    {
        if (defaultAIIndex < aiSettingsObjects.Count)
        {
            return aiSettingsObjects[defaultAIIndex];
        }

        return null;
    }

    public AIPlayer SetAIBehaviour(string countryName, AIBehaviourObject aiBehaviour, bool activateAi, GlobalPlayer givenPlayer = null)
    {
        return SetAIBehaviour(countryName, aiBehaviour.normalBehaviour, aiBehaviour.warBehaviour, activateAi, givenPlayer);
    }

    /// <summary>
    /// Spawns a host object, binds the new AIPlayer to a game player, clones both handler lists
    /// onto it and registers it. Returns null when InitializeAI cannot resolve a player.
    /// </summary>
    public AIPlayer SetAIBehaviour(string countryName, List<ActionHandler> normalBehaviour, List<ActionHandler> warBehaviour, bool activateAi, GlobalPlayer givenPlayer = null)
    {
        GameObject aiObject = Instantiate<GameObject>(EmptyPrefab);
        AIPlayer newAiPlayer = aiObject.gameObject.AddComponent(typeof(AIPlayer)) as AIPlayer;
        newAiPlayer.name = countryName;
        newAiPlayer.CountryName = countryName;

        newAiPlayer.InitializeAI(givenPlayer);
        if (newAiPlayer.Player == null)
            return null;


        // New lists, so handlers are never shared with the source asset or with other controllers.
        newAiPlayer.normalActionHandlers = new List<ActionHandler>();
        newAiPlayer.warActionHandlers = new List<ActionHandler>();

        SetBehaviour(newAiPlayer, newAiPlayer.normalActionHandlers, normalBehaviour);
        SetBehaviour(newAiPlayer, newAiPlayer.warActionHandlers, warBehaviour);

        if (activateAi)
        {
            // Inactive controllers are still tracked in aiPlayers.
            newAiPlayer.AddToUpdate();
        }

        aiPlayers.Add(newAiPlayer);

        return newAiPlayer;
    }

    /// <summary>
    /// Rebuilds the editable assets from the old data: existing AiSettingsObjects entries are
    /// destroyed, then riot, terrorism and each aiSettings entry are cloned. DestroyImmediate also
    /// works outside play mode.
    /// </summary>
    public void CopyOldSystemToNewSystem()
    {
        ClearNewSystemList();

        if (terrorismAIBehaviourObject != null)
            DestroyImmediate(terrorismAIBehaviourObject.gameObject);
        terrorismAIBehaviourObject = CloneFromAiBehaviour(terrorismAIBehaviour);
        if (riotAIBehaviourObject != null)
            DestroyImmediate(riotAIBehaviourObject.gameObject);
        riotAIBehaviourObject = CloneFromAiBehaviour(riotAIBehaviour);

        for (int i = 0; i < aiSettings.Count; i++)
        {
            AIBehaviourObject newBehaviourObj = CloneFromAiBehaviour(aiSettings[i]);
            AiSettingsObjects.Add(newBehaviourObj);
        }
    }

    private AIBehaviourObject CloneFromAiBehaviour(AIBehaviour currentBehaviour)
    {
        AIBehaviourObject destinationBehaviourPrefab = Instantiate<AIBehaviourObject>(EmptyAIPrefab);
        destinationBehaviourPrefab.transform.parent = transform;
        destinationBehaviourPrefab.name = currentBehaviour.name;
        // The asset gets its own AIPlayer, so GetCopyFor has an owner, and the copied handlers
        // become children of the asset's object.
        AIPlayer emptyAiPlayer = destinationBehaviourPrefab.gameObject.AddComponent(typeof(AIPlayer)) as AIPlayer;
        // War handlers are copied before normal handlers, each keeping the order of its source
        // list.
        CopyHandlersToNewSystem(destinationBehaviourPrefab.warBehaviour, currentBehaviour.warBehaviour, emptyAiPlayer);
        CopyHandlersToNewSystem(destinationBehaviourPrefab.normalBehaviour, currentBehaviour.normalBehaviour, emptyAiPlayer);

        destinationBehaviourPrefab.countryNames.AddRange(currentBehaviour.countryNames);

        return destinationBehaviourPrefab;
    }

    private void CopyHandlersToNewSystem(List<ActionHandler> destinationList, List<ActionHandler> sourceList, AIPlayer emptyPlayer)
    {
        for (int i = 0; i < sourceList.Count; i++)
        {
            ActionHandler aiHandler = sourceList[i].GetCopyFor(emptyPlayer);
            // Copies are named after HandlerName so they can be read in the hierarchy.
            aiHandler.gameObject.name = sourceList[i].HandlerName;
            destinationList.Add(aiHandler);
            aiHandler.gameObject.transform.parent = emptyPlayer.gameObject.transform;
        }
    }

    private void ClearNewSystemList()
    {
        // Iterating backwards keeps RemoveAt from shifting entries not yet visited; null entries
        // are still removed from the list.
        for (int i = AiSettingsObjects.Count - 1; i >= 0; i--)
        {
            AIBehaviourObject current = AiSettingsObjects[i];
            if (current != null)
            {
                DestroyImmediate(current.gameObject);
            }
            AiSettingsObjects.RemoveAt(i);
        }
    }

    /// <summary>
    /// Null source entries are skipped, so the destination can be shorter than the source.
    /// </summary>
    private void SetBehaviour(AIPlayer aiPlayer, List<ActionHandler> destination, List<ActionHandler> source)
    {
        for (int i = 0; i < source.Count; i++)
        {
            if (source[i] != null)
            {
                ActionHandler aiHandler = source[i].GetCopyFor(aiPlayer);
                // Names each copy as its handler type followed by the country name in parentheses,
                // so the handlers of different countries can be told apart.
                aiHandler.name = string.Format("{0} ({1})", aiHandler.HandlerType.ToString(), aiPlayer.CountryName);
                aiHandler.gameObject.transform.parent = aiPlayer.gameObject.transform;
                destination.Add(aiHandler);
            }
        }
    }

    /// <summary>
    /// Does nothing when the controller or its player is null. Otherwise it unlinks the player,
    /// stops updates, untracks the controller and destroys the AIPlayer component, but not its host
    /// GameObject.
    /// </summary>
    public void RemoveAI(AIPlayer aiPlayer)
    {
        if (aiPlayer != null && aiPlayer.Player != null)
        {
            aiPlayer.Player.AIController = null;
            aiPlayer.RemoveFromUpdate();
            aiPlayers.Remove(aiPlayer);
            Destroy(aiPlayer);
        }
    }
}
