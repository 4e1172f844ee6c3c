/*
 * Holds the inspector-defined credits entries as a singleton and resolves each entry's heading
 * text in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class Credits : MonoBehaviour
{
	private static Credits instance;

	public static Credits Instance
	{
		get
		{
			return instance;
		}
	}

	/// <objectFunctionLanguagParam eng_US = "Dramatis Personae"></objectFunctionLanguagParam>
	[System.Serializable]
	public class CreditsMemeber
	{
		public enum Type
		{
			Member,
			Company
		}

		[SerializeField]
		private Type memberType;

		[SerializeField]
		private string functionsKey;
		/// <summary>
		/// Not serialized; it stays null until Localize runs, so reading FunctionsName before Start
		/// gives null.
		/// </summary>
		private string functionsName;
		[SerializeField]
		private List<string> peoplesNames = new List<string>();

		public string FunctionsName
		{
			get
			{
				return functionsName;
			}
		}

		public List<string> PeoplesNames
		{
			get
			{
				return peoplesNames;
			}
		}

		public Type MemberType
		{
			get
			{
				return memberType;
			}
		}

		public void Localize()
		{
			// Member headings are looked up in LanguageManager by key, while for Company entries
			// the key itself is shown as the name.
			if(memberType == Type.Member)
			{
				functionsName = LanguageManager.Instance.GetValue(functionsKey);
			}
			else if(memberType == Type.Company)
			{
				functionsName = functionsKey;
			}
		}
	}

	[SerializeField]
	private List<CreditsMemeber> members = new List<CreditsMemeber>();

	public List<CreditsMemeber> Members
	{
		get
		{
			return members;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start()
	{
		// Requires LanguageManager.Instance to exist by this Start, or the lookup for a Member
		// entry fails.
		for(int i = 0; i < members.Count; i++)
			members[i].Localize();

	}

}
