/*
 * Holds the inspector-tuned thresholds that the notification handlers read, and drives those
 * handlers. FixedUpdate keeps calling CreateHandlers until the game is in its actual-game stage
 * with a player; after that, each fixed step runs every handler's FastUpdate. Tick is registered
 * in Start on the daily timer loop and runs DailyUpdate on the handlers. It does nothing while the
 * handlers are still missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationConditions : MonoBehaviour, ITick
{
	[SerializeField]
	private NotificationCenter currentNotificationCenter;
	public NotificationCenter CurrentNotificationCenter { get { return currentNotificationCenter; } }

	[SerializeField]
	private int highWarExhaustion = 5;
	public int HighWarExhaustion { get { return highWarExhaustion; } }
	public WarNotificationsHandler WarNotifications { get; private set; }

	[SerializeField]
	private int daysBeforeElection = 7;
	public int DaysBeforeElection { get { return daysBeforeElection; } }

	[SerializeField]
	private int highWarmonger = 5;
	public int HighWarmonger { get { return highWarmonger; } }

	[SerializeField]
	private int highWarmongerForAi = 5;
	public int HighWarmongerForAi { get { return highWarmongerForAi; } }

	[SerializeField]
	private float nearBankruptcy = 0.7f;
	public float NearBankruptcy { get { return nearBankruptcy; } }

	[SerializeField]
	private float highUnemployment = 0.1f;
	public float HighUnemployment { get { return highUnemployment; } }

	[SerializeField]
	private float highAnxiety = 0.6f;
	public float HighAnxiety { get { return highAnxiety; } set { highAnxiety = value; } }


	[SerializeField]
	private float leaveBlockRelationPercent = 0.01f;
	public float LeaveBlockRelationPercent { get { return leaveBlockRelationPercent; } set { leaveBlockRelationPercent = value; } }

	/// <summary>
	/// Compared with &lt;= against the global stock exchange percentage, so the field default of 0
	/// flags only a percentage of 0 or less.
	/// </summary>
	[SerializeField]
	[Range(0, 1)]
	private float stockExchangeLowPercentage;
	public float StockExchangeLowPercentage { get { return stockExchangeLowPercentage; } }

	protected GlobalManager CurrentGlobalManager { get; private set; }

	/// <summary>
	/// Becomes true once CreateHandlers has built the list; nothing here sets the list back to
	/// null.
	/// </summary>
	protected bool StartUpdates { get { return notificationHandlers != null; } }

	private List<NotificationHandlerBase> notificationHandlers;
	/// <summary>
	/// Tick calls DailyUpdate on the handlers, so this object is registered on the daily loop.
	/// </summary>
	private static TimerLoop.Type timerLoopType = TimerLoop.Type.DailyUpdate;

	#region Tick
	public void Tick()
	{
		if (StartUpdates)
		{
			for (int i = 0; i < notificationHandlers.Count; ++i)
			{
				// Handlers run in the order CreateHandlers added them: internal, war, program,
				// then peace.
				notificationHandlers[i].DailyUpdate();
			}
		}
	}
	#endregion

	private void FixedUpdate()
	{
		if(StartUpdates)
		{
			for (int i = 0; i < notificationHandlers.Count; ++i)
			{
				notificationHandlers[i].FastUpdate();
			}
		}
		else
		{
			CreateHandlers();
		}
	}

	public void CreateHandlers()
	{
		if (GlobalManager.Instance.gameStage == GlobalManager.GameStage.actualyGame
			&& GlobalManager.Instance.Player != null)
		{
			// Each handler constructor calls SetReferences, which reads the player's economy; this
			// is why the player check above comes first.
			notificationHandlers = new List<NotificationHandlerBase>();
			notificationHandlers.Add(new InternalNotificationsHandler());

			// The war handler is also kept in a property so that OnDestroy can reach it.
			WarNotifications = new WarNotificationsHandler();
			notificationHandlers.Add(WarNotifications);

			notificationHandlers.Add(new ProgramNotificationsHandler());
			notificationHandlers.Add(new PeaceNotificationsHandler());
			// Runs once, right after all handlers exist, because a later FixedUpdate no longer
			// reaches CreateHandlers.
			GlobalManager.Instance.war.NotifyWarsAfterLoad();
		}
	}

	/// <summary>
	/// Registers in Start: this object is made in the GlobalManager's Awake, before the Timer's
	/// Awake has made the loops.
	/// </summary>
	private void Start()
	{
		CurrentGlobalManager = GlobalManager.Instance;
		CurrentGlobalManager.timer.AddObjectToUpdate(this, timerLoopType);
	}

	private void OnDestroy()
	{
		if (WarNotifications != null)
		{
			WarNotifications.OnDestroy();
		}
	}
}
