/// <summary>
/// Window for choosing the countries to invite to the stock exchange.
/// </summary>
public class UiStockExchangedCountrySelectView : UiBaseWindow
{
}
