using UnityEngine;

/// <summary>
/// List of a stock exchange's member slots.
/// </summary>
public class StockExchangeMembersView : MonoBehaviour
{
}
