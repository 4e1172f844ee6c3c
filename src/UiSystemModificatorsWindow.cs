using System;

/// <summary>
/// Shows what the economy-control level would change at a given level.
/// </summary>
public class UiSystemModificatorsWindow : UiBaseWindow
{
	public override void OnSpawn()
	{
		UnityUiRoot.Instance.SystemModificatorsWindow = this;
	}

	public void ShowEconomyControlSimulations(int level)
	{
		throw new NotImplementedException();
	}
}
