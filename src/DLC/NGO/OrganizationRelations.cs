using UnityEngine;
using System.Collections.Generic;
using System;
using Utils;

namespace DLC.NGO
{
	/// <summary>
	/// The player's relation parameter for organizations; it also holds the scripted actions and
	/// conditions for organizations.
	/// </summary>
	[Serializable]
	public class OrganizationRelations : FloatParameter
	{
		public OrganizationRelations(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType,owner) { }

		/// <summary>
		///  Called from action on map - activates the organization and adds its modifiers when done
		/// </summary>
		public PropertyWithTarget ActivateNgoOrganization
		{
			// The getter is private and returns the empty instance; only the setter does the work.
			private get
			{
				return PropertyWithTarget.EmptyInstance;
			}
			set
			{
				NgoManager.Instance.ActivateOrganization(value.TargetId);
			}
		}

		/// <summary>
		///  Called from action on map - ignores the organization and removes its modifiers when done
		/// </summary>
		public PropertyWithTarget IgnoreOrganization
		{
			get
			{
				return PropertyWithTarget.EmptyInstance;
			}
			set
			{
				NgoManager.Instance.IgnoreOrganization(value.TargetId);
			}
		}

		/// <summary>
		///  Called from action on map - adds organization relation
		/// </summary>
		public FloatPropertyWithTarget AddOrganizationRelations
		{
			get
			{
				return FloatPropertyWithTarget.EmptyInstance;
			}
			set
			{
				Organization orgQuery = NgoManager.Instance.Organizations.Find(org => (org.organizationId == value.TargetId));

				if (orgQuery == null)
				{
					// A missing organization is logged and skipped and does not throw.
					Debug.LogError(string.Format("Nie ma organizacji o podanym id:{0}", value.TargetId));
					return;
				}

				// Through the setter, so the change is clamped and gains are ignored unless the
				// organization is active.
				orgQuery.RelationWithPlayer += value.Value;
			}
		}

		[UseOrganizationIdAttribute]
		[ConditionDescription(false, true, false, true)]
		public bool IsOrganizationTargeted(string targetedOrganizations, float uselessFloat, bool ignoreTargets, string organizationId)
		{
			bool isOrganizationTargeted = false;
			// Substring test on the target string, so an id that appears inside a longer id also
			// matches.
			if (targetedOrganizations.Contains(organizationId))
			{
				isOrganizationTargeted = true;
			}

			// With ignoreTargets set the result is inverted, so the condition selects every
			// organization not listed.
			if (ignoreTargets)
			{
				isOrganizationTargeted = !isOrganizationTargeted;
			}

			return isOrganizationTargeted;
		}

		[UseOrganizationIdAttribute]
		[ConditionDescription(false, false, false, true)]
		public bool DoesOrganizationHasCooldownOnTasks(string uselessString, float uselessFloat, bool hasCooldown, string organizationId)
		{
			bool hasTaskCooldown = false;
			Organization organization = NgoManager.Instance.GetOrganization(organizationId);
			int currentTime = GlobalManager.Instance.timer.CurrTime;

			// True while the cooldown lasts, that is before a pick is available, and it is compared
			// with the flag as is. Throws if the id is unknown.
			hasTaskCooldown = currentTime < organization.DayWhenNextTaskPickIsAvailable;
			return hasTaskCooldown == hasCooldown;
		}

		[ConditionDescription(false, true, false, true)]
		public bool IsTaskActive(string ngoTaskUniqueID, float uselessFloat, bool isActive)
		{
			return NgoTaskManager.Instance.IsTaskActive(ngoTaskUniqueID) == isActive;
		}

		/// <summary>
		///  Called from action on map - sets new task for the organization
		/// </summary>
		public StringPropertyWithTarget SetNewTaskForOrganization
		{
			get { return StringPropertyWithTarget.EmptyInstance; }
			set
			{
				Organization organization = GetOrganizationByID(value.TargetId);
				if (organization == null)
				{
					Debug.LogError(string.Format("Nie ma organizacji o podanym id:{0}", value.TargetId));
					return;
				}

				NgoTaskManager.Instance.SetTaskForOrganization(organization, value.Value, false, true);
			}
		}
		/// <summary>
		/// These fields act on all or on any organizations, so they take no target id.
		/// </summary>
		public static bool CanUseOrganizationTargetId(string fieldName)
		{
			switch (fieldName)
			{
				case ADD_RELATION_TO_RANDOM_ACTIVE_ORGANIZATION:
				case ADD_RELATION_TO_ACTIVE_ORGANIZATIONS:
				case IS_ANY_ORGANIZATION_ACTIVE:
				case IS_ANY_ORGANIZATION_IGNORED:
				case IS_ANY_ORGANIZATION_HIDDEN:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// First organization with a matching id, or null if none matches.
		/// </summary>
		private Organization GetOrganizationByID(string id)
		{
			Organization organization = null;
			for (int organizationIdx = 0; organizationIdx < NgoManager.Instance.Organizations.Count; organizationIdx++)
			{
				if (NgoManager.Instance.Organizations[organizationIdx].organizationId == id)
				{
					organization = NgoManager.Instance.Organizations[organizationIdx];
					break;
				}
			}
			return organization;
		}

		public const string IS_ORGANIZATION_TARGETED = "IsOrganizationTargeted";
		public const string IS_TASK_ACTIVE = "IsTaskActive";
		public const string ADD_RELATION_TO_RANDOM_ACTIVE_ORGANIZATION = "AddRelationToRandomActiveOrganization";
		public const string ADD_RELATION_TO_ACTIVE_ORGANIZATIONS = "AddRelationToActiveOrganizations";
		public const string ADD_ORGANIZATION_RELATIONS = "AddOrganizationRelations";
		public const string ACTIVATE_NGO_ORGANIZATION = "ActivateNgoOrganization";
		public const string IS_ANY_ORGANIZATION_ACTIVE = "IsAnyOrganizationActive";
		public const string IS_ANY_ORGANIZATION_IGNORED = "IsAnyOrganizationIgnored";
		public const string IS_ANY_ORGANIZATION_HIDDEN = "IsAnyOrganizationHidden";
		
		public Organization.EOrganizationState OrganizationState { get; set; }

		public bool IsAnyOrganizationActive
		{
			get
			{
				return GetIsAnyOrganizationInState(Organization.EOrganizationState.ACTIVE);
			}
		}

		public bool IsAnyOrganizationHidden
		{
			get
			{
				return GetIsAnyOrganizationInState(Organization.EOrganizationState.HIDDEN);
			}
		}

		public bool IsAnyOrganizationIgnored
		{
			get
			{
				return GetIsAnyOrganizationInState(Organization.EOrganizationState.IGNORED);
			}
		}

		private bool GetIsAnyOrganizationInState(Organization.EOrganizationState organizationStateCondition)
		{
			NgoManager ngoManager = NgoManager.Instance;
			// Returns false before the manager exists, so conditions can be evaluated safely
			// during loading.
			if (ngoManager == null)
			{
				return false;
			}

			for (int organizationIdx = 0; organizationIdx < ngoManager.Organizations.Count; organizationIdx++)
			{
				if (ngoManager.Organizations[organizationIdx].OrganizationState == organizationStateCondition)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		///  Called from action on map - adds relation to all active organizations
		/// </summary>
		/// <remarks>FloatValue: number of points</remarks>
		public float AddRelationToActiveOrganizations
		{
			get { return 0f; }
			set
			{
				List<Organization> relatedOrganizations = NgoManager.Instance.Organizations.FindAll((org) => org.OrganizationState == Organization.EOrganizationState.ACTIVE);

				for (int organizationIdx = 0; organizationIdx < relatedOrganizations.Count; organizationIdx++)
                {
					// The value is added as relation points, not as a fraction.
					relatedOrganizations[organizationIdx].RelationWithPlayer += value;
                }
			}
		}

		/// <summary>
		///  Called from action on map - adds relation to a random active organization
		/// </summary>
		/// <remarks>TargetId: organizationId picked by the event's targets, if any; FloatValue: fraction of the relation range</remarks>
		public FloatPropertyWithTarget AddRelationToRandomActiveOrganization
		{
			get { return FloatPropertyWithTarget.EmptyInstance; }
			set
			{
				// The organization comes from TargetId when the event picked one; otherwise it is
				// picked at random among the active ones.
				Organization organization = GetOrganizationByID(value.TargetId);
				if (organization == null)
				{
					List<Organization> activeOrganizations = NgoManager.Instance.Organizations.FindAll((org) => org.OrganizationState == Organization.EOrganizationState.ACTIVE);
					if (activeOrganizations.Count == 0)
					{
						return;
					}
					organization = activeOrganizations[UnityEngine.Random.Range(0, activeOrganizations.Count)];
				}

				// The value is a fraction of the 0..100 range: 0.2 adds 20 points.
				organization.RelationWithPlayer += value.Value * 100;
			}
		}
	}
}
