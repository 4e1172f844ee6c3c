/*
 * Moves per-organization save data between the save file and NgoManager, keyed by organization id.
 * Both write paths, GetObjectData and SaveObject, walk NgoManager.Instance.Organizations and let
 * OrganizationSavedState write each entry; both read paths, the serialization constructor and
 * LoadObject, walk the same list and store one OrganizationSavedState per id. No count or ids are
 * written here, so data reads back correctly only while the organization list has the same order
 * and length as it had at save time. NgoManager.Instance must be set before any of these run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

namespace DLC.NGO
{
	[Serializable]
	public class NgoManagerState : ISerializable
	{
		private Dictionary<string, OrganizationSavedState> organizationsSavedStates;

		public NgoManagerState()
		{
		}
	
		public NgoManagerState(SerializationInfo info, StreamingContext context)
		{
			NgoManager ngoManager = NgoManager.Instance;
			organizationsSavedStates = new Dictionary<string, OrganizationSavedState>();
			for (int i = 0; i < ngoManager.Organizations.Count; i++)
			{
				OrganizationSavedState organizationSavedState = new OrganizationSavedState(info, context, ngoManager.Organizations[i]);
				// Dictionary.Add throws if two organizations share an id.
				organizationsSavedStates.Add(ngoManager.Organizations[i].organizationId, organizationSavedState);
			}
		}
		#region ISerializable implementation

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			NgoManager ngoManager = NgoManager.Instance;
			for (int i = 0; i < ngoManager.Organizations.Count; i++)
			{
				OrganizationSavedState.SerializeOrganizationData(info, context, ngoManager.Organizations[i]);
			}
		}

		public void SaveObject( BinaryWriter writer )
		{
			List<Organization> Organizations = NgoManager.Instance.Organizations;
			for (int i = 0; i < Organizations.Count; i++)
			{
				OrganizationSavedState.SaveObject(writer, Organizations[i]);
			}
		}

		public void LoadObject( BinaryReader reader )
		{
			List<Organization> Organizations = NgoManager.Instance.Organizations;
			organizationsSavedStates = new Dictionary<string, OrganizationSavedState>();
			for (int i = 0; i < Organizations.Count; i++)
			{
				OrganizationSavedState organizationSavedState = new OrganizationSavedState();
				organizationSavedState.LoadObject(reader, Organizations[i]);
				organizationsSavedStates.Add(Organizations[i].organizationId, organizationSavedState);
			}
		}
		#endregion

		public OrganizationSavedState GetOrganizationSavedState(string organizationId)
		{
			OrganizationSavedState organizationSavedState = null;
			// A missing id logs an error and returns null instead of throwing.
			if (!organizationsSavedStates.TryGetValue(organizationId, out organizationSavedState))
			{
				Debug.LogError(string.Format("Getting Organization Saved Data from organizationId: {0} was failed", organizationId));
			}
			return organizationSavedState;
		}
	}
}
