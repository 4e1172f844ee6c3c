/// <summary>
/// What a notification does when the player clicks it.
/// </summary>
public abstract class BaseAction
{
    public virtual void Execute()
    {
    }
}
