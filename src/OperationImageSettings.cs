using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component on the war manager that holds the pictures shown for operations.
/// </summary>
public class OperationImageSettings : MonoBehaviour
{
    /// <summary>
    /// Fills the given list with the pictures of the operation.
    /// </summary>
    public void GetImageList(Operation operation, List<Sprite> images)
    {
        throw new NotImplementedException();
    }
}
