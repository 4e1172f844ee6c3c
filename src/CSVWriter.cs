using UnityEngine;

/// <summary>
/// An empty MonoBehaviour whose lifecycle methods are virtual so subclasses can override them.
/// </summary>
public class CSVWriter : MonoBehaviour {

	// Use this for initialization
			protected virtual void Awake (){
	
		}
	
	// Use this for initialization
	protected virtual void Start () {
	
	}
	
	// Update is called once per frame
	protected virtual void Update () {
	
	}
}
