/*
 * Picks, on a daily timer, one pair of players with critical relations and queues a two-option
 * world event between them. The constructor registers the object with the global timer as a daily
 * update. Tick then runs the event check only when the manager's CriticalRelationsEvent has a
 * positive checkingDuration and that interval is hit. Candidates live in the criticalRelations
 * dictionary keyed by ID. GetRandomCriticalMod draws from it and removes both the chosen pair and
 * any pair still in cooldown, so entries are used up as events fire. Tick also rebuilds the
 * manager's debug list of pair names when its debug flag is on.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Управляет событиями о Критических отношениях
/// </summary>
public class RelationManagerCiritical: ITick
{
	/// <summary>
	/// Ссылка на менеджер отношений
	/// </summary>
	private RelationManager relationsManager;

	/// <summary>
	/// Ключ: ID Page модификатора отношений
	/// </summary>
	private Dictionary<int, RelationMod> criticalRelations = new Dictionary<int, RelationMod>();

	/// <summary>
	/// Cconstructor
	/// </summary>
	public RelationManagerCiritical(RelationManager manager)
	{
		// timerLoopType is a static field, so it already holds DailyUpdate when this constructor
		// runs.
		GlobalManager.Instance.timer.AddObjectToUpdate(this, timerLoopType);
		this.relationsManager = manager;
	}

	/// <summary>
	/// Критические отношения
	/// </summary>
	public Dictionary<int, RelationMod> CriticalRelations
	{
		get
		{
			return this.criticalRelations;
		}
	}

	public void Tick()
	{
		// A zero or negative checkingDuration turns the event check off altogether.
		if (this.relationsManager.CriticalRelationsEvent.checkingDuration > 0)
		{
			HandleCriticalRelationsEvent();
		}

		if (this.relationsManager.showCriticalRelationsDebug)
		{
			// The list is cleared first so it shows only the pairs present on this tick; pairs
			// missing either player are skipped.
			this.relationsManager.debugCriticalRelationsList.Clear();
			foreach (var o in this.criticalRelations.Values)
			{
				if (o.FirstPlayer != null && o.SecondPlayer != null)
				{
					this.relationsManager.debugCriticalRelationsList.Add
						(
							string.Format("{0} <=> {1}", o.FirstPlayer.Country.interialName, o.SecondPlayer.Country.interialName)
						);
				}
			}
		}
	}

    /// <summary>
    /// Запускает отображение рандомного события меду двумя игроками с критическими отношениями
    /// </summary>
    private void HandleCriticalRelationsEvent()
	{
		Timer timer = GlobalManager.Instance.timer;

        // Проверяем можно ли делать проверку событий для отношений в данный день
        if (!timer.IsIntervalueHit(this.relationsManager.CriticalRelationsEvent.checkingDuration)) { return; }

        // Если нет охереть каких отношений - ранний возврат
        int criticalRelationsCount = criticalRelations.Count;
        if (criticalRelationsCount <= 0) { return; }

        // Берем рандомное отношение из имеющихся
        RelationMod randomMod = GetRandomCriticalMod();

        // Если от RelationManager не задано ни одного варианта, выходим 
        List<WorldEventOption> eventOptions = this.relationsManager.CriticalRelationsEvent.options;
        // Two options are needed because option 0 and option 1 each target one side of the pair.
        if (randomMod != null && eventOptions.Count >= 2)
		{
			// The event is built on a copy so the per-pair targets are not written into the shared
			// template.
			WorldEvent criticalRelationEvent = this.relationsManager.CriticalRelationsEvent.GetCopy();
            eventOptions = criticalRelationEvent.options;
            criticalRelationEvent.eventPlayer =	GlobalManager.Instance.Player;

			SetOptionPlayers(eventOptions[0], randomMod.FirstPlayer, randomMod.SecondPlayer);
			// The pair is swapped here, so option 1 targets the second player against the first.
			SetOptionPlayers(eventOptions[1], randomMod.SecondPlayer, randomMod.FirstPlayer);

			if(criticalRelationEvent.SelectedTargets == null)
			{
				criticalRelationEvent.SelectedTargets = new List<EffectTarget>();
			}
			else
			{
				criticalRelationEvent.SelectedTargets.Clear();
			}
			criticalRelationEvent.SelectedTargets.Add(new EffectTarget(randomMod.FirstPlayer));
			criticalRelationEvent.SelectedTargets.Add(new EffectTarget(randomMod.SecondPlayer));

			// Добавляем в показываемые события
			GlobalManager.Instance.events.AddEventToShow(criticalRelationEvent, -1);	
		}		
	}

	private void SetOptionPlayers(WorldEventOption option, GlobalPlayer player, GlobalPlayer secondaryPlayer)
	{
		option.TargetPlayer = player;
		option.SecondaryTargetPlayer = secondaryPlayer;
		option.IsDoubleTargetOption = true;
	}

	/// <summary>
	/// Получает шанс возможного появления события взависимости от критичности отношений по заранее установленым коэффициентом в AnimationCurve
	/// </summary>
	private RelationMod GetRandomCriticalMod()
	{
		RelationMod relationMod = null;
		if (this.criticalRelations.Count == 0)
		{
			return relationMod;
		}

		Timer timer = GlobalManager.Instance.timer;
		int cooldownBetweenCountryEvents = GlobalManager.Instance.relations.CooldownBetweenPairEvent;
		// A negative cooldown setting is used as its absolute value, e.g. -30 becomes 30.
		cooldownBetweenCountryEvents = cooldownBetweenCountryEvents >= 0 ? cooldownBetweenCountryEvents : -cooldownBetweenCountryEvents;
		int curentTime = timer.GetCurentTime();

		// The keys are copied into a list so entries can be removed from the dictionary while
		// drawing.
		List<int> criticalRelationsIDs = new List<int>(this.criticalRelations.Keys);

		int iterationsCounter = 0, maxIterations = 100;

		// Each pass either removes one candidate or breaks, so at most the smaller of the
		// candidate count and 101 passes run.
		while (iterationsCounter <= maxIterations)
		{
			iterationsCounter++;

			if (criticalRelationsIDs.Count == 0)
			{
				break;
			}

			int randomModIndex = Random.Range(0, criticalRelationsIDs.Count);
			int randomModID = criticalRelationsIDs[randomModIndex];
			RelationMod randomMod = this.criticalRelations[randomModID];

			// A zero time means the pair has never had an event. Example: with a cooldown of 30, a
			// last event at 80 and a current time of 100, 20 < 30, so the pair is dropped from the
			// dictionary as well, not just from this draw.
			if (randomMod.LastTimeCriticalRelationEvent != 0 && (curentTime - randomMod.LastTimeCriticalRelationEvent) < cooldownBetweenCountryEvents)
			{
				this.criticalRelations.Remove(randomModID);
				criticalRelationsIDs.RemoveAt(randomModIndex);
				continue;
			}

			// The manager's curve maps the pair's total relation to a chance, which is clamped
			// again to 0..1.
			float probability = this.relationsManager.CriticalRelationsEventProbability.Evaluate(randomMod.Relation);
			probability = Mathf.Clamp01(probability);

			float diceRoll = Random.Range(0f, 1f);

			if (diceRoll <= probability)
			{
				relationMod = randomMod;
				// Stamping the time starts this pair's cooldown for later draws.
				relationMod.LastTimeCriticalRelationEvent = curentTime;

				this.criticalRelations.Remove(randomModID);
				break;
			}
			else
			{
				// A failed roll drops the pair only from this draw; it stays in the dictionary for
				// later ticks.
				criticalRelationsIDs.RemoveAt(randomModIndex);
				continue;
			}
		}

		return relationMod;
	}

	static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;
}
