using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window for choosing the countries to invite to the stock exchange. While open the map shows
/// the income each country would bring, and a click on a country's province picks it or drops it.
/// </summary>
public class UiStockExchangedCountrySelectView : UiBaseWindow
{
	[SerializeField]
	private Text selectedText;

	[SerializeField]
	private Button confirmButton;

	private PlayerStockExchange currentStockExchange;

	/// <summary>
	/// Map context restored when the window closes.
	/// </summary>
	private MapContextView.ContexView prevView = MapContextView.ContexView.POLITIC;

	private MapContextView ContexView
	{
		get { return GlobalManager.Instance.WorldData.MapContextView; }
	}

	private CameraController CameraSelector
	{
		get { return GlobalManager.Instance.camSelector; }
	}

	public override void OnSpawn()
	{
		UnityUiRoot.Instance.StockExchangeSelectCountry = this;
	}

	public void StartSelection(PlayerStockExchange stockExchange)
	{
		currentStockExchange = stockExchange;
		currentStockExchange.CancelSelection();
		prevView = ContexView.CurrentContex;
		ContexView.SetContext(MapContextView.ContexView.STOCK_EXCHANGE_PLAYER_SELECTION);
		CameraSelector.OnSelectProvince += OnProvinceSelected;
		Show();
		UpdateSelection();
	}

	/// <summary>
	/// A click on a province of another country picks that country or drops it; the exchange
	/// refuses members, the embargoed and more than its free slots and action points allow.
	/// </summary>
	public void OnProvinceSelected(ProvinceOnMap selectedMapProvince, bool useContext)
	{
		if (selectedMapProvince == null || selectedMapProvince.PlayerProv == null)
		{
			return;
		}
		GlobalPlayer owner = selectedMapProvince.PlayerProv.Owner;
		if (owner != null && owner != currentStockExchange.Owner)
		{
			currentStockExchange.TogglePlayerSelection(owner);
			ContexView.DrawContext();
			UpdateSelection();
		}
	}

	/// <summary>
	/// The confirm button: the picked countries join, each for its action points.
	/// </summary>
	public void ConfirmSelection()
	{
		currentStockExchange.ConfirmSelection();
		SoundsManager soundManager = CurrentSoundsManager;
		if (soundManager != null)
		{
			soundManager.PlaySound(soundManager.InviteToStockButtonSound);
		}
		HideWindow();
	}

	protected override void OnBeforeHideWindow()
	{
		currentStockExchange.CancelSelection();
		CameraSelector.OnSelectProvince -= OnProvinceSelected;
		ContexView.SetContext(prevView);
	}

	private void UpdateSelection()
	{
		selectedText.text = string.Format("{0}/{1}", currentStockExchange.FutureMembersNr, currentStockExchange.GetAvailableSpaceForSelection());
		confirmButton.interactable = currentStockExchange.FutureMembersNr > 0;
	}
}
