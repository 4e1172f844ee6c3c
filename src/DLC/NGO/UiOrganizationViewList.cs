/*
 * Lays out all organizations in one vertical scrolling list. Initialize adds every organization
 * from NgoManager and subscribes to its state-change event; each change recomputes the content
 * height, re-sorts the values and refreshes the views. Element positions stack downward by the
 * heights of the preceding views, and the subscription is removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DLC.NGO
{
	public class UiOrganizationViewList : UiScrollingView<Organization>
	{
		public GameObject hiddenOrganizationViewPrefab;

		/// <summary>
		/// Fixed per-entry heights used only for the content size; element positions use the actual
		/// rect heights instead.
		/// </summary>
		private const float HIDDEN_ORGANIZATION_HEIGHT = 150f;
		private const float ACTIVE_IGNORED_ORGANIZATION_HEIGHT = 300f;

		private bool debugTouchLock;

		protected override void InitializeList()
		{
			RecalculateRectSize();
		}

		public void Initialize()
		{
			// Set before the NgoManager check, so the flag is applied even when there are no
			// organizations to add.
			ignoreScrollReset = true;

			if (NgoManager.Instance == null)
				return;

			var organizations = NgoManager.Instance.Organizations;
			for (int i = 0; i < organizations.Count; i++)
			{
				AddElement(organizations[i]);
			}

			NgoManager.Instance.onOrganizationStateChange += OnOrganizationStateChange;

			// Called once right away so the initial list is sized and sorted without waiting for a
			// state change.
			OnOrganizationStateChange();
		}

		/// <summary>
		/// Each element sits below the ones before it: with heights 150 and 300, index 2 is placed
		/// at y = -450.
		/// </summary>
		protected override Vector3 GetElementPositionAtIndex(int index)
		{
			var y = 0f;

			for (int i = 0; i < AvailableObjects.Count && i < index; i++)
			{
				y += AvailableObjects[i].GetRect().sizeDelta.y;
			}

			return new Vector3(0, -y);
		}

		protected override void RecalculateRectSize()
		{
			if (CurrentRect == null)
				CurrentRect = GetComponent<RectTransform>();

			if (CurrentRect != null)
			{
				var listSize = ValuesList.Count;
				var layoutGroup = GetComponent<VerticalLayoutGroup>();
				// Content height is the top and bottom padding plus one spacing between each pair
				// of entries plus 150 per hidden and 300 per other organization, e.g. padding
				// 10+10, spacing 5, one hidden and two others give 20+150+5+300+5+300 = 780.
				float verticalLayout = layoutGroup.padding.top + layoutGroup.padding.bottom;

				for (int i = 0; i < ValuesList.Count; i++)
				{
					if (i > 0)
						verticalLayout += layoutGroup.spacing;

					verticalLayout += ValuesList[i].OrganizationState == Organization.EOrganizationState.HIDDEN ? HIDDEN_ORGANIZATION_HEIGHT : ACTIVE_IGNORED_ORGANIZATION_HEIGHT;
				}

				CurrentRect.sizeDelta = new Vector2(CurrentRect.sizeDelta.x, verticalLayout);
			}
		}

		public void OnDestroy()
		{
			if (NgoManager.Instance != null)
				NgoManager.Instance.onOrganizationStateChange -= OnOrganizationStateChange;
		}

		private void OnOrganizationStateChange()
		{
			// The size is computed before sorting, which is fine because the total height does not
			// depend on order.
			RecalculateRectSize();

			// The comparer sorts hidden first, then ignored, then active; reversing puts active on
			// top and hidden at the bottom.
			ValuesList.Sort(SortOrganization);
			ValuesList.Reverse();

			RefreshViews();
		}

		/// <summary>
		/// Sorts organization in this order:
		/// Activated (the ones activated earliest on top),
		/// Ignored (the ones with the smallest unignore day),
		/// Hidden (unassisned)
		/// </summary>
		/// <param name="x">first organization</param>
		/// <param name="y">second organization</param>
		public int SortOrganization(Organization x, Organization y)
		{
			// Null organizations compare smaller than any non-null one, so after the reverse they
			// end up last.
			if (x == null)
			{
				if (y == null)
					return 0;
				else
					return -1;
			}
			else
			{
				if (y == null)
					return 1;
				else
				{
					if (x.OrganizationState == Organization.EOrganizationState.HIDDEN)
					{
						if (y.OrganizationState != Organization.EOrganizationState.HIDDEN)
							return -1;
						else
						{
							return 0;
						}
					}
					else if (x.OrganizationState == Organization.EOrganizationState.ACTIVE)
					{
						if (y.OrganizationState != Organization.EOrganizationState.ACTIVE)
							return 1;
						else
						{
							// Earlier activation returns 1, so day 3 sorts after day 5 here and
							// comes before it once the list is reversed.
							if (x.DayWhenActivated < y.DayWhenActivated)
								return 1;
							else if (x.DayWhenActivated == y.DayWhenActivated)
								return 0;
							else
								return -1;
						}
					}
					else
					{
						// States other than hidden and active fall through to here and are treated
						// as ignored.
						if (y.OrganizationState == Organization.EOrganizationState.ACTIVE)
						{
							return -1;
						}
						else if (y.OrganizationState == Organization.EOrganizationState.HIDDEN)
						{
							return 1;
						}

						// A smaller unignore day returns 1, so after the reverse it comes first;
						// equal days fall back to activation order.
						if (x.DayWhenUnignoreIsPossible < y.DayWhenUnignoreIsPossible)
						{
							return 1;
						}
						else if (x.DayWhenUnignoreIsPossible == y.DayWhenUnignoreIsPossible)
						{
							if (x.DayWhenActivated < y.DayWhenActivated)
								return 1;
							else if (x.DayWhenActivated == y.DayWhenActivated)
								return 0;
							else
								return -1;
						}
						else
							return -1;
					}
				}
			}
		}

		private void Update()
		{
		}
	}
}
