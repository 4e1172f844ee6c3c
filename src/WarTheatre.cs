/*
 * Holds no state; its constructor takes no arguments and does nothing.
 */
using UnityEngine;

public class WarTheatre  {

	public WarTheatre()
	{

	}
}
