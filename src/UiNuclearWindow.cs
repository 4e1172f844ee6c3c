/*
 * Lets the human player order warheads and prepare nuclear attacks against opponents in running
 * wars. Before the window shows, and on every GUI update, it rebuilds AttacksToShow from the
 * player's wars and rewrites all labels. The buttons change the order amount, send the order to
 * the player's nuclear potential, or prepare the attack at an index into AttacksToShow. That list
 * is created in OnSpawn, so OnSpawn must run before any method that reads it. Potential is looked
 * up through HumanPlayer on each access.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

/// <summary>
/// Window for building warheads and preparing nuclear attacks.
/// </summary>
public class UiNuclearWindow : UiBaseWindow
{
    public Text stateLabel;
    public Text warheadsLabel;
    public Text amountLabel;
    public Text costLabel;
    public Text tasksLabel;
    public Text attacksLabel;
    public Text preparationLabel;
    public Button buildButton;

    public string inactiveKey = "NUCLEAR_INACTIVE";
    public string activeKey = "NUCLEAR_ACTIVE";
    public string cooldownKey = "NUCLEAR_COOLDOWN";
    public string preparationKey = "NUCLEAR_PREPARATION";

    /// <summary>
    /// Starts at 1; SubtractAmount never lowers it below 1, and AddAmount has no upper limit.
    /// </summary>
    private int amount = 1;

    /// <summary>The attacks of the player's wars, in the order the attacks label lists them.</summary>
    public List<NuclearAttackBase> AttacksToShow { get; private set; }

    private PlayerNuclearPotential Potential
    {
        get { return HumanPlayer.NuclearPotential; }
    }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.NuclearWindow = this;
        AttacksToShow = new List<NuclearAttackBase>();
    }

    protected override void OnBeforeShowWindow()
    {
        UpdateAttacks();
        UpdateLabels();
    }

    protected override void OnGuiUpdate()
    {
        // Rebuilt on every update, so an index given to PrepareAttack refers to the latest list
        // and the latest attacks label.
        UpdateAttacks();
        UpdateLabels();
    }

    public void AddAmount()
    {
        amount++;
        UpdateLabels();
    }

    public void SubtractAmount()
    {
        if (amount > 1)
        {
            amount--;
        }
        UpdateLabels();
    }

    /// <summary>Orders the chosen number of warheads (as many as the natural resources cover).</summary>
    public void BuildWarheads()
    {
        Potential.BuildWarheads(amount);
        UpdateLabels();
    }

    /// <summary>
    /// Prepares the listed attack. It is refused while another attack is prepared or cooling
    /// down, and when the player has fewer warheads than it launches.
    /// </summary>
    public void PrepareAttack(int index)
    {
        // An index outside the list is ignored.
        if (index < 0 || index >= AttacksToShow.Count)
        {
            return;
        }
        NuclearAttackBase attack = AttacksToShow[index];
        if (!Potential.IsNuclearAttackAvailableToUse() || Potential.WarheadsNumber < attack.WarheadsToUse)
        {
            return;
        }
        // The countdown starts from 0 and the warhead count is fixed before the attack is handed
        // over; the preparation label later shows DaysToActivation against PreparationTime.
        attack.DaysToActivation = 0;
        attack.WarheadsUsedToAttack = attack.WarheadsToUse;
        Potential.SetAttackPreparation(attack);
        UpdateLabels();
    }

    private void UpdateAttacks()
    {
        AttacksToShow.Clear();
        List<War> wars = HumanPlayer.RunningWars;
        for (int i = 0; i < wars.Count; i++)
        {
            // Wars with no nuclear opponent add nothing; each opponent's attacks are appended in
            // war order.
            NuclearAttackOpponent opponent = Potential.GetNuclearOpponent(wars[i]);
            if (opponent != null)
            {
                AttacksToShow.AddRange(opponent.AvailableAttacks);
            }
        }
    }

    private void UpdateLabels()
    {
        LanguageManager language = LanguageManager.Instance;
        PlayerNuclearPotential potential = Potential;
        stateLabel.text = language.GetValue(potential.IsNuclearPotentialActive ? activeKey : inactiveKey);
        warheadsLabel.text = potential.WarheadsNumber.ToString();
        amountLabel.text = amount.ToString();
        // The shown cost is amount times the single-warhead cost; amount 3 at 50 each shows 150.
        costLabel.text = (amount * potential.CostToBuildSingleWarhead).ToString();
        buildButton.interactable = potential.IsNuclearPotentialActive;

        StringBuilder tasks = new StringBuilder();
        List<PlayerNuclearPotential.WarheadBuildingTask> buildingTasks = potential.GetBuildingTasks();
        for (int i = 0; i < buildingTasks.Count; i++)
        {
            // One line per building task, formatted as "amount (days left)", for example "5 (12)".
            tasks.AppendLine(string.Format("{0} ({1})", buildingTasks[i].Amount, buildingTasks[i].DaysLeft));
        }
        tasksLabel.text = tasks.ToString();

        StringBuilder attacks = new StringBuilder();
        for (int i = 0; i < AttacksToShow.Count; i++)
        {
            NuclearAttackBase attack = AttacksToShow[i];
            // Line i of this label is the attack that PrepareAttack(i) prepares.
            attacks.AppendLine(string.Format("{0}: {1} ({2})", language.GetValue(attack.AttackName),
                attack.TargetPlayer.Country.interialName, attack.WarheadsToUse));
        }
        attacksLabel.text = attacks.ToString();

        NuclearAttackBase preparation = potential.CurrentNuclearAttackPreparation;
        // A prepared attack takes precedence over the cooldown; the cooldown shows only while it
        // is above zero, and otherwise the label is empty.
        if (preparation != null)
        {
            // The localized text is used as a format string: {0} is the attack name, {1} the days
            // so far, {2} the preparation time.
            preparationLabel.text = string.Format(language.GetValue(preparationKey), language.GetValue(preparation.AttackName),
                preparation.DaysToActivation, preparation.PreparationTime);
        }
        else if (potential.CurrentAttackCooldown > 0)
        {
            preparationLabel.text = string.Format(language.GetValue(cooldownKey), potential.CurrentAttackCooldown);
        }
        else
        {
            preparationLabel.text = string.Empty;
        }
    }
}
