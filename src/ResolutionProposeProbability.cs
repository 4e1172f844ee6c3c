/*
 * Stores, for each political system, one chance that a member proposes a resolution and a separate
 * chance that it proposes a cancellation, and rolls against the right one. The constructor seeds
 * both lists with a zero entry for every PoliticSystem.Type. CheckIfShouldPropose then picks a
 * list and compares a random value against the member's entry.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ResolutionProposeProbability
{
    [SerializeField]
    private List<ResolutionRating.SystemRating> proposeProbability = new List<ResolutionRating.SystemRating>();
    [SerializeField]
    private List<ResolutionRating.SystemRating> cancelProbability = new List<ResolutionRating.SystemRating>();

    public ResolutionProposeProbability()
    {
        InitializePoliticalSystems(ProposeProbability);
        InitializePoliticalSystems(CancelProbability);
    }

    public bool ShowInEditor { get; set; }
    public List<ResolutionRating.SystemRating> ProposeProbability { get => proposeProbability; set => proposeProbability = value; }
    public List<ResolutionRating.SystemRating> CancelProbability { get => cancelProbability; set => cancelProbability = value; }

    /// <summary>
    /// Non-members always get false. A value of 0.3 succeeds when the roll is at most 0.3, which is
    /// roughly three times in ten; a value of 1 always succeeds.
    /// </summary>
    public bool CheckIfShouldPropose(GlobalPlayer member, ResolutionsManager manager, bool isCancel)
    {
        if (!manager.IsMember(member))
        {
            return false;
        }

        List<ResolutionRating.SystemRating> listToCheck
            = isCancel ? CancelProbability : ProposeProbability;

        bool isSuccess = CheckSuccess(listToCheck, member.CurrentPoliticalSystem);

        return isSuccess;
    }

    /// <summary>
    /// Adds only the systems that are missing, each with value 0, so existing entries keep their
    /// values.
    /// </summary>
    private void InitializePoliticalSystems
        (List<ResolutionRating.SystemRating> currentList)
    {
        PoliticSystem.Type[] values
            = (PoliticSystem.Type[])System.Enum.GetValues(
                typeof(PoliticSystem.Type));

        for (int i = 0; i < values.Length; i++)
        {
            if (!ListContainsSystem(currentList, values[i]))
            {
                currentList.Add(
                    new ResolutionRating.SystemRating(values[i], 0));
            }
        }
    }

    private bool CheckSuccess(
        List<ResolutionRating.SystemRating> listToCheck,
        PoliticSystem.Type typeToSearch)
    {
        ResolutionRating.SystemRating rating
            = GetProbabilitySettings(listToCheck, typeToSearch);

        // A system with no entry never succeeds.
        if (rating == null)
        {
            return false;
        }

        float successProbability = rating.Value;
        float randomValue = UnityEngine.Random.Range(0f, 1f);

        bool isSuccess = randomValue <= successProbability;

        return isSuccess;
    }

    private bool ListContainsSystem(
        List<ResolutionRating.SystemRating> listToCheck,
        PoliticSystem.Type typeToSearch)
    {
        return (GetProbabilitySettings(listToCheck, typeToSearch) != null);
    }

    private ResolutionRating.SystemRating GetProbabilitySettings(
        List<ResolutionRating.SystemRating> listToCheck,
        PoliticSystem.Type typeToSearch)
    {
        // Returns the first match, so if a system appears twice only its first entry counts.
        return listToCheck.Find(
            (ResolutionRating.SystemRating rating)
            => rating.Key == typeToSearch);
    }
}
