/*
 * Holds the NGO event configuration as data only: three serialized event lists (triggered, random
 * and ignored-organization), editor visibility flags for each list, a validity flag and a private
 * list of finished unique task ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DLC.NGO
{
	public class NgoEventManager : MonoBehaviour
	{
		public bool AreTriggeredEventsVisibleInEditor { get; set; }
		public bool AreRandomEventsVisibleInEditor { get; set; }
		public bool AreIgnoredEventsVisibleInEditor { get; set; }

		public bool areEventsSetCorrectly;

		public List<NgoEvent> triggeredEventsList = new List<NgoEvent>();
		public List<NgoEvent> randomEventsList = new List<NgoEvent>();
		public List<NgoEvent> ignoredOrganizationEventsList = new List<NgoEvent>();

		List<string> finishedUniqueTasksIds = new List<string>();
	}
}
