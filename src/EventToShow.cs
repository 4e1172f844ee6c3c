/*
 * Holds a world event sent by a player, its delay in days and a list of player or organization
 * targets, and saves them in two formats: keyed entries in a SerializationInfo and a positional
 * binary stream. Both formats store the event id, the sender id, the delay and the target count,
 * then a player flag for each target followed by a player id or an organization id. On load the
 * ids are resolved through GlobalManager and NgoManager. Ids that do not resolve leave the event
 * or sender unchanged or drop the target. Loading appends to SelectedTargets rather than replacing
 * it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DLC.NGO;

public class EventToShow
{
	#region Private Constants

	/// <summary>
	/// The keys take type and index so that several records can share one SerializationInfo without
	/// clashing; for example, type 2 and index 5 give "EVENT_ID_2_5". Target keys add the target
	/// position as a third argument.
	/// </summary>
	private const string EVENT_ID                   = "EVENT_ID_{0}_{1}";
	private const string PLAYER_ID                  = "PLAYER_ID_{0}_{1}";
	private const string DELAY                      = "DELAY_{0}_{1}";
	
	private const string TARGET_NR                  = "TARGET_NR_{0}_{1}";
	
	private const string TARGET_PLAYER_ID           = "TARGET_PLAYER_ID_{0}_{1}_{2}";
	private const string TARGET_ORGANIZATION_ID     = "TARGET_ORGANIZATION_ID_{0}_{1}_{2}";
	private const string IS_PLAYER_TARGETED         = "IS_PLAYER_TARGETED_{0}_{1}_{2}";
	
	#endregion //Private Constants

	/// <summary>
	/// Backs SelectedTargets and starts empty, so the constructor and the loaders can add to it
	/// without a null check unless the setter assigns null.
	/// </summary>
	public List<EffectTarget> selectedTargets = new List<EffectTarget>();
	#region Constructors

	public EventToShow()
	{
		
	}
	
	public EventToShow(GlobalPlayer eventPlayer, WorldEvent eventToShow, int delay, List<EffectTarget> selectedTargets = null)
	{
		this.EventPlayer = eventPlayer;
		this.CurrentEvent = eventToShow;		
		this.EventDelay = delay;
		
		// A null argument leaves the list empty; otherwise the elements are copied in, so later
		// changes to the caller's list are not seen here.
		if (selectedTargets != null)
		{
			this.SelectedTargets.AddRange(selectedTargets);
		}
	}
	
	#endregion //Constructors	

	#region Properties

	public GlobalPlayer EventPlayer { get; private set; }	// The player who sent the event
	
	public WorldEvent CurrentEvent { get; private set; }	// The selected event
	public int EventDelay { get; set; }						// How many days till the event takes place	
	public List<EffectTarget> SelectedTargets { get { return this.selectedTargets; } set { this.selectedTargets = value; } }

	#endregion //Properties
	
	#region Object Serialization		
	
	/// <summary>
	/// Reads the keys that SerializeMe wrote with the same type and index; apart from the
	/// per-target flag, a missing key makes the Get call throw SerializationException.
	/// </summary>
	public void DeserializeMe(int type, int index, SerializationInfo info)
	{
		EventManager events                 = GlobalManager.Instance.events;
		CountriesProvider providers         = GlobalManager.Instance.Countries;
		
		string eventId 						= info.GetString(string.Format(EventToShow.EVENT_ID, type, index));
		
		WorldEvent currentEvent             = events.GetEventById(eventId);
		// An unknown event id leaves CurrentEvent unchanged, which is null on a new object, and
		// SerializeMe then stores an empty event id.
		if (currentEvent != null)
		{
			this.CurrentEvent               = currentEvent;
		}
		
		int playerId                        = info.GetInt32(string.Format(EventToShow.PLAYER_ID, type, index));
		
		// An unknown id, such as the -1 stored for a null sender when it does not resolve, leaves
		// EventPlayer as it was.
		GlobalPlayer player                 = providers.GetPlayerFromId(playerId);
		if (player != null)
		{
			this.EventPlayer                = player;
		}
		
		this.EventDelay                     = info.GetInt32(string.Format(EventToShow.DELAY, type, index));
		
		int targetCount                     = info.GetInt32(string.Format(EventToShow.TARGET_NR, type, index));
		
		bool isTargetPlayer;
		// A count of zero or less skips the loop.
		for (int i = 0; i < targetCount; i++)
		{
			// A missing IS_PLAYER_TARGETED key is read as a player target, so records without that
			// key are read as player ids.
			try
			{
				isTargetPlayer          = info.GetBoolean(string.Format(EventToShow.IS_PLAYER_TARGETED, type, index, i.ToString()));
			} catch (SerializationException)
			{
				isTargetPlayer = true;
			}
			if (isTargetPlayer)
			{
				int selectedTargetid    = info.GetInt32(string.Format(EventToShow.TARGET_PLAYER_ID, type, index, i.ToString()));
				
				GlobalPlayer target     = providers.GetPlayerFromId(selectedTargetid);
				// Targets whose ids no longer resolve are dropped, so the loaded list can be
				// shorter than targetCount.
				if (target != null)
				{
					this.SelectedTargets.Add(new EffectTarget(target));
				}
			}
			else
			{
				string organizationId	= info.GetString(string.Format(EventToShow.TARGET_ORGANIZATION_ID, type, index, i.ToString()));
				
				Organization organization = NgoManager.Instance.GetOrganization(organizationId);
				if (organization != null)
				{
					this.SelectedTargets.Add(new EffectTarget(organization));
				}
			}
		}
	}
	
	/// <summary>
	/// SerializationInfo.AddValue throws on a duplicate name, so each type and index pair must be
	/// used once per info.
	/// </summary>
	public void SerializeMe(int type, int index, SerializationInfo info)
	{
		info.AddValue(string.Format(EventToShow.EVENT_ID, type, index), this.CurrentEvent != null ? this.CurrentEvent.id : string.Empty);
		info.AddValue(string.Format(EventToShow.PLAYER_ID, type, index), this.EventPlayer != null ? this.EventPlayer.ID : -1);
		info.AddValue(string.Format(EventToShow.DELAY, type, index), this.EventDelay);
		
		info.AddValue(string.Format(EventToShow.TARGET_NR, type, index), this.SelectedTargets.Count);
		
		for (int i = 0; i < this.SelectedTargets.Count; i++)
		{
			bool isCurrentTargetPlayer = (this.SelectedTargets[i].TargetType == EffectTarget.ETargetType.PLAYER);
			info.AddValue(string.Format(EventToShow.IS_PLAYER_TARGETED, type, index, i.ToString()), isCurrentTargetPlayer);
			if (isCurrentTargetPlayer)
			{
				// A player target with no player is stored as -1, the same marker used for a null
				// sender.
				int selectedTargetid = 0;
				if (this.SelectedTargets[i].TargetPlayer != null)
		        {
					selectedTargetid = this.SelectedTargets[i].TargetPlayer.ID;
				}
				else
				{
					selectedTargetid = -1;
				}
				info.AddValue(string.Format(EventToShow.TARGET_PLAYER_ID, type, index, i.ToString()), selectedTargetid);
			}
			else
			{
				// An organization target with no organization is stored as an empty id.
				string organizationId  = this.SelectedTargets[i].TargetOrganization != null ? this.SelectedTargets[i].TargetOrganization.organizationId : string.Empty;
			
				info.AddValue(string.Format(EventToShow.TARGET_ORGANIZATION_ID, type, index, i.ToString()), organizationId);	
			}
		}	
	}

	/// <summary>
	/// Writes the same sequence as SerializeMe, but by position instead of by key. LoadObject must
	/// read it back in exactly this order: a string, three ints, then a bool for each target
	/// followed by an int or a string.
	/// </summary>
	public void SaveObject(BinaryWriter writer)
	{
		writer.Write(this.CurrentEvent != null ? this.CurrentEvent.id : string.Empty);
		writer.Write(this.EventPlayer != null ? this.EventPlayer.ID : -1);
		writer.Write(this.EventDelay);
		
		writer.Write(this.SelectedTargets.Count);
		
		for (int i = 0; i < this.SelectedTargets.Count; i++)
		{
			bool isCurrentTargetPlayer = (this.SelectedTargets[i].TargetType == EffectTarget.ETargetType.PLAYER);
			writer.Write(isCurrentTargetPlayer);
			if (isCurrentTargetPlayer)
			{
				int selectedTargetid = 0;
				if (this.SelectedTargets[i].TargetPlayer != null)
		        {
					selectedTargetid = this.SelectedTargets[i].TargetPlayer.ID;
				}
				else
				{
					selectedTargetid = -1;
				}
				writer.Write(selectedTargetid);
			}
			else
			{
				string organizationId  = this.SelectedTargets[i].TargetOrganization != null ? this.SelectedTargets[i].TargetOrganization.organizationId : string.Empty;
			
				writer.Write(organizationId);	
			}
		}	
	}
	
	/// <summary>
	/// Reads in SaveObject order, so the reader must sit at the start of this record; every field
	/// read here moves the stream forward.
	/// </summary>
	public void LoadObject(BinaryReader reader)
	{
		EventManager events                 = GlobalManager.Instance.events;
		CountriesProvider providers         = GlobalManager.Instance.Countries;
		
		string eventId 						= reader.ReadString();
		
		WorldEvent currentEvent             = events.GetEventById(eventId);
		if (currentEvent != null)
		{
			this.CurrentEvent               = currentEvent;
		}
		
		int playerId                        = reader.ReadInt32();
		
		GlobalPlayer player                 = providers.GetPlayerFromId(playerId);
		if (player != null)
		{
			this.EventPlayer                = player;
		}
		
		this.EventDelay                     = reader.ReadInt32();
		
		int targetCount                     = reader.ReadInt32();
		
		bool isTargetPlayer;
		for (int i = 0; i < targetCount; i++)
		{
			// Any exception from ReadBoolean, not just a missing value, makes the target count as
			// a player.
			try
			{
				isTargetPlayer          = reader.ReadBoolean();
			} catch (Exception e)
			{
				isTargetPlayer = true;
			}
			if (isTargetPlayer)
			{
				int selectedTargetid    = reader.ReadInt32();
				
				GlobalPlayer target     = providers.GetPlayerFromId(selectedTargetid);
				if (target != null)
				{
					this.SelectedTargets.Add(new EffectTarget(target));
				}
			}
			else
			{
				// An organization id that NgoManager does not resolve is skipped, and the read
				// continues with the next target.
				string organizationId	= reader.ReadString();
				
				Organization organization = NgoManager.Instance.GetOrganization(organizationId);
				if (organization != null)
				{
					this.SelectedTargets.Add(new EffectTarget(organization));
				}
			}
		}		
	}

	#endregion //Object Serialization
}
