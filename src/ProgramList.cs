using System;
using UnityEngine;

/// <summary>
/// One category list of the legacy projects menu.
/// </summary>
public class ProgramList : MonoBehaviour
{
	public ProjectsMenu ProgramMenu { get; set; }

	public void OnStart()
	{
		throw new NotImplementedException();
	}

	public float GetHeight()
	{
		throw new NotImplementedException();
	}
}
