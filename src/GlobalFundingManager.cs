/*
 * Runs the daily life cycle of global fundings and saves them. Definitions come from a
 * Unity-serialized list, and ActivateFunding builds a new funding from one of them by UniqueId,
 * adds it to the active list and pushes a notification. Once OnStart registers the manager with
 * the timer, Tick runs each day. Fundings in the finished list count down and grant rewards at
 * zero, and then active fundings advance a day; when one finishes, it leaves the active list and
 * joins the finished list if it still has days left. FundingManagerSaveState carries both lists
 * through SerializationInfo or a binary stream, and LoadValues rebinds loaded fundings to this
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;

public class GlobalFundingManager : MonoBehaviour, ITick 
{
	/// <summary>
	/// Format keys: the list name fills the first slot, as in FUNDINGS_COUNT_ACTIVE, and the index
	/// fills the second, as in FUNDING_FINISHED_1 for the second finished funding.
	/// </summary>
	private const string FUNDINGS_COUNT		= "FUNDINGS_COUNT_{0}";
	private const string FUNDING			= "FUNDING_{0}_{1}";	

	private const string ACTIVE				= "ACTIVE";
	private const string FINISHED			= "FINISHED";

	/// <summary>
	/// Serialized by Unity but hidden in the inspector; holds the templates that ActivateFunding
	/// and LoadListValues look up by UniqueId.
	/// </summary>
	[HideInInspector, SerializeField]
	private List<GlobalFunding> fundingDefinitionList = new List<GlobalFunding>();
	public List<GlobalFunding> FundingDefinitionList
	{
		get { return fundingDefinitionList; }
		set { fundingDefinitionList = value; }
	}

	/// <summary>
	/// Snapshot of both lists. The binary and SerializationInfo forms each store active fundings
	/// before finished ones, and loading must read them in that order.
	/// </summary>
	[System.Serializable]
	public class FundingManagerSaveState : ISerializable
	{
		public FundingManagerSaveState() {}

		public FundingManagerSaveState( SerializationInfo info, StreamingContext context ) 
		{
			FundingList				= new List<GlobalFunding>();
			FinishedFundingList		= new List<GlobalFunding>();
		
			LoadFundingsList( ACTIVE, FundingList, info );
			LoadFundingsList( FINISHED, FinishedFundingList, info );
		}

		public List<GlobalFunding> FundingList { get; set; }
		public List<GlobalFunding> FinishedFundingList { get; set; }

		public void GetObjectData( SerializationInfo info, StreamingContext context ) 
		{
			SaveFundingList( ACTIVE, FundingList, info );
			SaveFundingList( FINISHED, FinishedFundingList, info );
		}

		/// <summary>
		/// Reads the count key and then one entry per index; a missing key makes GetInt32 throw.
		/// </summary>
		private void LoadFundingsList( string listName, List<GlobalFunding> list, SerializationInfo info ) 
		{
			int count = info.GetInt32( string.Format( FUNDINGS_COUNT, listName ) );
			for ( int i = 0; i < count; i++ ) 
			{
				GlobalFunding funding = ( GlobalFunding )info.GetValue( string.Format( FUNDING, listName, i.ToString() ), typeof( GlobalFunding ) );
				list.Add( funding );
			}
		}

		private void SaveFundingList( string listName, List<GlobalFunding> list, SerializationInfo info ) 
		{
			int count = list.Count;
			info.AddValue( string.Format( FUNDINGS_COUNT, listName ), count );
			for ( int i = 0; i < count; i++ ) 
				info.AddValue( string.Format( FUNDING, listName, i.ToString() ), list[i] );
		}

		internal void SaveObject(BinaryWriter writer)
		{
			SaveFundingList( FundingList, writer );
			SaveFundingList( FinishedFundingList, writer );
		}

		/// <summary>
		/// Writes the count and then each funding; LoadFundingsList reads them back by filling new
		/// empty fundings in the same order.
		/// </summary>
		private void SaveFundingList( List<GlobalFunding> list, BinaryWriter writer ) 
		{
			int count = list.Count;
			writer.Write(count);
			for ( int i = 0; i < count; i++ )
				list[i].SaveObject(writer);
		}

		internal void LoadObject(BinaryReader reader)
		{
			FundingList				= new List<GlobalFunding>();
			FinishedFundingList		= new List<GlobalFunding>();

			LoadFundingsList( FundingList, reader );
			LoadFundingsList( FinishedFundingList, reader );
		}

		private void LoadFundingsList( List<GlobalFunding> list, BinaryReader reader ) 
		{
			int count = reader.ReadInt32();
			for ( int i = 0; i < count; i++ ) 
			{
				GlobalFunding funding = new GlobalFunding();
				funding.LoadObject(reader);
				list.Add( funding );
			}
		}
	}

	private List<GlobalFunding> fundingList			= new List<GlobalFunding>();
	private List<GlobalFunding> finishedFundingList	= new List<GlobalFunding>();

	public List<GlobalFunding> FundingList
	{
		get { return fundingList; }
	}

	public List<GlobalFunding> FinishedFundingList
	{
		get { return finishedFundingList; }
	}

	#region Base

	/// <summary>
	/// Tick does not run until this registration with the daily timer.
	/// </summary>
	public void OnStart()
	{
		GlobalManager.Instance.timer.AddObjectToUpdate( this, TimerLoop.Type.DailyUpdate );
	}

	/// <summary>
	/// Only active fundings get OnDestroy; the finished list is left untouched.
	/// </summary>
	public void OnDestroy()
	{
		for(int i = FundingList.Count - 1; i >= 0; i--)
			FundingList[i].OnDestroy();
	}	

	#endregion

	/// <summary>
	/// Finished fundings are handled first, so a funding that HandleActiveFunding moves there
	/// starts its countdown on the next day rather than this one.
	/// </summary>
	public void Tick()
	{
		HandleFinishedFunding();
		HandleActiveFunding();
	}

	public GlobalFunding GetFundingDefinition( string fundingId )
	{
		return FundingDefinitionList.Find( ( GlobalFunding funding ) => { return funding.UniqueId == fundingId; } );
	}

	/// <summary>
	/// Returns null and shows nothing when no definition has that id. The window opens only when
	/// asked and when both the UI root and the window exist.
	/// </summary>
	public GlobalFunding ActivateFunding( string fundingId, bool showEventWindow)
	{
		GlobalFunding fundingDef = GetFundingDefinition( fundingId );
		GlobalFunding funding	 = null;

		if ( fundingDef != null )
		{
			funding = new GlobalFunding( this, fundingDef );
			FundingList.Add( funding );

			FundingNotification notification = new FundingNotification( funding );			
			GlobalManager.Instance.notificationCenter.PushNotification( notification );
		}

		if ( funding != null && showEventWindow && UnityUiRoot.Instance != null && UnityUiRoot.Instance.FundingWindow != null )
		{
			UnityUiRoot.Instance.FundingWindow.LoadFunding( funding );
			UnityUiRoot.Instance.FundingWindow.Show();
		}

		return funding;
	}

	private void HandleActiveFunding()
	{
		// Iterates backwards so RemoveAt does not skip the next entry.
		for (int i = FundingList.Count - 1; i >= 0; i--) 
		{
			GlobalFunding funding = FundingList[i];
			funding.NextDayOfFunding();

			if ( funding.FundingFinished ) 
			{
				funding.OnDestroy();
				FundingList.RemoveAt(i);
				if ( UnityUiRoot.Instance != null && UnityUiRoot.Instance.FundingWindow != null )
				{
					UnityUiRoot.Instance.FundingWindow.LoadFunding( funding );
					UnityUiRoot.Instance.FundingWindow.Show();
				}

				// Fundings that end with no days left are not added to the finished list, so
				// HandleFinishedFunding never rewards them.
				if ( funding.DaysToFinish > 0 )
					FinishedFundingList.Add( funding );
			}
		}
	}

	private void HandleFinishedFunding()
	{
		for (int i = FinishedFundingList.Count - 1; i >= 0; i--)
		{
			GlobalFunding funding = FinishedFundingList[i];

			// Each day either rewards and removes the funding or moves it one day closer to its
			// end.
			if ( funding.DaysToFinish <= 0 )
			{
				funding.FinishRewards();
				FinishedFundingList.RemoveAt(i);
			}
			else 
				funding.NextDayToEnd();
		}
	}

	#region Game State

	/// <summary>
	/// Replaces the contents of both lists from a save state and recreates a list only if it is
	/// null; a null source list leaves the matching list unchanged.
	/// </summary>
	public void LoadValues( FundingManagerSaveState source )
	{		
		if ( FundingList == null )
			fundingList = new List<GlobalFunding>();
		if ( source.FundingList != null )
			LoadListValues( FundingList, source.FundingList );

		if ( FinishedFundingList == null )
			finishedFundingList = new List<GlobalFunding>();
		if ( source.FinishedFundingList != null )
			LoadListValues( FinishedFundingList, source.FinishedFundingList );
	}

	/// <summary>
	/// Clears the target and then keeps only loaded fundings whose UniqueId still has a definition.
	/// Each kept funding is rebound to this manager, has its text reloaded and gets a notification,
	/// finished fundings included.
	/// </summary>
	private void LoadListValues( List<GlobalFunding> listToLoad, List<GlobalFunding> source )
	{
		listToLoad.Clear();

		for ( int i = 0; i < source.Count; i++ )
		{
			GlobalFunding fundingDef	= GetFundingDefinition( source[i].UniqueId );
			if ( fundingDef != null )
			{
				source[i].FundingManager = this;
				source[i].LoadLocalization();
				listToLoad.Add( source[i] );

				FundingNotification notification = new FundingNotification( source[i] );			
				GlobalManager.Instance.notificationCenter.PushNotification( notification );
			}
		}
	} 

	/// <summary>
	/// The state holds references to the live lists, not copies.
	/// </summary>
	public FundingManagerSaveState GetManagerSaveState() 
	{
		return new FundingManagerSaveState() { FundingList = FundingList, FinishedFundingList = FinishedFundingList } ;
	}

	/// <summary>
	/// Returns the loaded state without applying it; it takes effect only when passed to
	/// LoadValues.
	/// </summary>
	internal FundingManagerSaveState LoadObject(BinaryReader reader)
	{
		FundingManagerSaveState saveState = new FundingManagerSaveState();
		saveState.LoadObject(reader);
		return saveState;
	}

	internal void SaveObject(BinaryWriter writer)
	{
		FundingManagerSaveState saveState = new FundingManagerSaveState();
		saveState.FundingList = FundingList;
		saveState.FinishedFundingList = FinishedFundingList;
		saveState.SaveObject(writer);
	}

	private void SaveFundingList( List<GlobalFunding> list, BinaryWriter writer ) 
	{
		int count = list.Count;
		writer.Write(count);
		for ( int i = 0; i < count; i++ )
			list[i].SaveObject(writer);
	}

	private void LoadFundingsList( List<GlobalFunding> list, BinaryReader reader ) 
	{
		int count = reader.ReadInt32();
		for ( int i = 0; i < count; i++ ) 
		{
			GlobalFunding funding = new GlobalFunding();
			funding.LoadObject(reader);
			list.Add( funding );
		}
	}

	#endregion
}
