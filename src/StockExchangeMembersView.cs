using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List of a stock exchange's member slots: a row per member, with its level, its income and the
/// remove and upgrade buttons, and an empty slot, with its cooldown, for each free seat.
/// </summary>
public class StockExchangeMembersView : MonoBehaviour
{
	[SerializeField]
	private Transform content;

	[SerializeField]
	private GameObject memberRowPrefab;

	[SerializeField]
	private StockExchangeEmptySlotView emptySlotPrefab;

	private List<GameObject> rows = new List<GameObject>();

	private PlayerStockExchange currentStockExchange;

	public void UpdateMembers(PlayerStockExchange stockExchange)
	{
		currentStockExchange = stockExchange;
		for (int i = 0; i < rows.Count; i++)
		{
			Destroy(rows[i]);
		}
		rows.Clear();
		if (!stockExchange.IsStockExchangeOpen)
		{
			return;
		}
		List<StockExchangeMemberSlot> slots = stockExchange.StockSlots;
		for (int i = 0; i < slots.Count; i++)
		{
			StockExchangeMember member = slots[i].CurrentMember;
			if (member != null)
			{
				rows.Add(CreateMemberRow(stockExchange, member));
			}
			else
			{
				StockExchangeEmptySlotView emptySlot = Instantiate(emptySlotPrefab, content);
				emptySlot.CurrentView = this;
				int cooldown = slots[i].Cooldown;
				emptySlot.transform.Find("Cooldown").GetComponent<Text>().text = cooldown > 0 ? cooldown.ToString() : string.Empty;
				rows.Add(emptySlot.gameObject);
			}
		}
	}

	/// <summary>
	/// A free slot's click: the map selection of the countries to invite.
	/// </summary>
	public void ShowCountrySelection()
	{
		UnityUiRoot.Instance.StockExchangeSelectCountry.StartSelection(currentStockExchange);
	}

	/// <summary>
	/// A member row's remove button: the member leaves and its slot waits for the cooldown; the
	/// window, listening to the exchange, shows the list again.
	/// </summary>
	public void RemoveMember(GlobalPlayer player)
	{
		currentStockExchange.RemoveMember(player);
	}

	/// <summary>
	/// A member row's upgrade button: the member's attraction level rises for action points.
	/// </summary>
	public void UpgradeMember(GlobalPlayer player)
	{
		currentStockExchange.UpgradeMemberAttraction(player, true);
	}

	private GameObject CreateMemberRow(PlayerStockExchange stockExchange, StockExchangeMember member)
	{
		GameObject row = Instantiate(memberRowPrefab, content);
		GlobalPlayer player = member.PlayerMember;
		Transform rowTransform = row.transform;
		rowTransform.Find("Name").GetComponent<Text>().text = player.Country.interialName;
		rowTransform.Find("Level").GetComponent<Text>().text = string.Format("{0}/{1}", member.UpgradeLevel, stockExchange.StockManager.NumberOfMemberUpgrades);
		rowTransform.Find("Income").GetComponent<Text>().text = member.IncomeFromMember.ToString();

		// The owner sits in its own exchange and can be neither removed nor upgraded.
		bool isOwner = player == stockExchange.Owner;
		Button removeButton = rowTransform.Find("Remove").GetComponent<Button>();
		removeButton.interactable = !isOwner;
		removeButton.onClick.AddListener(() => RemoveMember(player));
		Button upgradeButton = rowTransform.Find("Upgrade").GetComponent<Button>();
		upgradeButton.interactable = !isOwner && member.CanBeUpgraded() && stockExchange.HaveResourcesToUpgrade();
		upgradeButton.onClick.AddListener(() => UpgradeMember(player));
		return row;
	}
}
