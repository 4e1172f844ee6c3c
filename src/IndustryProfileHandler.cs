/*
 * Lets an AI player steer its country toward one industry type through the normal program system.
 * A template instance is configured, and GetCopyFor clones it for each AI player. HandleAction is
 * then called with the copy's own settings and player.
 */
using UnityEngine;

/// <summary>
/// Every handlerInterval days starts the industry program that turns the country to the profile's
/// industry, while the country has another one, meets that level's requirements and can start
/// that program (as the program window's confirm does).
/// </summary>
public class IndustryProfileHandler : ActionHandler
{
    public IndustryLevel.Type industryProfile = IndustryLevel.Type.Mining_Production;
    public int handlerInterval = 30;

    public IndustryProfileHandler()
    {
        handlerName = "Industry Profile Handler";
        HandlerType = ActionHandler.Type.IndustryProfileHandler;
    }

    public override ActionHandler GetCopyFor(AIPlayer aiPlayer)
    {
        // Each AI player gets a separate GameObject and component, and only the two tunable fields
        // are carried over before Initialize binds the copy to aiPlayer.
        GameObject handlerObject = new GameObject();
        IndustryProfileHandler copy = handlerObject.AddComponent<IndustryProfileHandler>();

        copy.industryProfile = industryProfile;
        copy.handlerInterval = handlerInterval;

        copy.Initialize(aiPlayer);

        return copy;
    }

    public override void HandleAction()
    {
        // The cheap checks come first, so nothing is looked up on off-interval days or when the
        // country already has the target industry.
        if (GlobalManager.Instance.timer.IsIntervalueHit(handlerInterval) == false || CurrentPlayer.Economy.CurrentIndustryLevel.type == industryProfile)
        {
            return;
        }

        Program program = GlobalManager.Instance.programs.GetProgram(GetProgramType());
        PlayerPrograms programs = CurrentPlayer.Programs;
        // Find yields null if the world economy has no level of this type.
        IndustryLevel level = GlobalManager.Instance.economy.industryLeveles.Find(industryLevel => industryLevel.type == industryProfile);
        if (program != null && CurrentPlayer.Economy.CheckIfMeetsRequirements(level) && programs.CanImplementProgram(null, program))
        {
            // The null first argument matches the CanImplementProgram call just above.
            programs.ImplementProgram(program, null);
        }
    }

    private Program.ProgramType GetProgramType()
    {
        // Only Agriculture and Mining_Production are mapped explicitly, so every other type falls
        // through to the services program.
        switch (industryProfile)
        {
            case IndustryLevel.Type.Agriculture:
                return Program.ProgramType.industryToAgricultre;
            case IndustryLevel.Type.Mining_Production:
                return Program.ProgramType.industryToProduction;
            default:
                return Program.ProgramType.industryToServices;
        }
    }
}
