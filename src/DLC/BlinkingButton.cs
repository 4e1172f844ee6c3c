using System;
using UnityEngine;

namespace DLC
{
	/// <summary>
	/// A button that blinks to draw attention until StopBlink.
	/// </summary>
	public class BlinkingButton : MonoBehaviour
	{
		protected virtual void Start()
		{
			throw new NotImplementedException();
		}

		protected virtual void FixedUpdate()
		{
			throw new NotImplementedException();
		}

		protected void StartBlink()
		{
			throw new NotImplementedException();
		}

		protected virtual void StopBlink()
		{
			throw new NotImplementedException();
		}
	}
}
