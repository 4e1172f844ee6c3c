using System;
using System.Collections.Generic;

/// <summary>
/// Window with the result of a nuclear attack.
/// </summary>
public class UiNuclearAttackResultWindow : UiBaseWindow
{
    public override void OnSpawn()
    {
        UnityUiRoot.Instance.NuclearAttackResultWindow = this;
    }

    public void ShowWindow(GlobalPlayer attacker, GlobalPlayer defender, float warmonger, float enviroment,
                           NuclearAttackBase nuclearAttack, bool attackWasSuccessful, List<EffectValue> effectsValues)
    {
        throw new NotImplementedException();
    }
}
