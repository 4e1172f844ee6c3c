using UnityEngine;

/// <summary>
/// Project Uv's script fix.
/// </summary>
public class UVRecalculate : MonoBehaviour {
	/// <summary>
	/// Projects the UVs once at start, and only if a ProjectUV component is on the same object.
	/// </summary>
	void Start () {
		ProjectUV.ProjectUV p=GetComponent<ProjectUV.ProjectUV>();
		if(p!=null)
			p.Project();
	}
}
