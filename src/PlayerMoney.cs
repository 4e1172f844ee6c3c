using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Money in the treasury, with the monthly income and cost breakdown shown in the upper menu.
/// </summary>
[Serializable]
public class PlayerMoney : IntParameter
{
	[SerializeField]
	private int iterativeAddedMoneyPerMonth;

	public PlayerMoney()
	{
	}

	public PlayerMoney(ParameterProvider.ParameterMappingType mappingType, GlobalPlayer owner) : base(mappingType, owner)
	{
	}

	public PlayerMoney(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	/// <summary>
	/// Effect hook: money added every month.
	/// </summary>
	public int IterativeAddedMoneyPerMonth
	{
		get { return iterativeAddedMoneyPerMonth; }
		set { iterativeAddedMoneyPerMonth = value; }
	}

	/// <summary>
	/// Monthly income; with a tooltip element it also fills that element's lines.
	/// </summary>
	public int GetTotalMonthyIncome(UpperMenuElement tooltip = null)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Monthly costs; with a tooltip element it also fills that element's lines.
	/// </summary>
	public int GetTotalMonthyCost(UpperMenuElement tooltip = null)
	{
		throw new NotImplementedException();
	}

	public int GetMoneyBillanse()
	{
		throw new NotImplementedException();
	}

	public void RecalculateGdpFromBlock()
	{
		throw new NotImplementedException();
	}
}
