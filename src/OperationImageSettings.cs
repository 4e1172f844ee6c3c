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
    [Serializable]
    public class OperationImages
    {
        public string operationName;
        public List<Sprite> images = new List<Sprite>();
    }

    /// <summary>
    /// The pictures of each operation, by the operation's name.
    /// </summary>
    [SerializeField]
    private List<OperationImages> operationsImages = new List<OperationImages>();

    public void GetImageList(Operation operation, List<Sprite> images)
    {
        images.Clear();
        OperationImages entry = operationsImages.Find(element => element.operationName == operation.name);
        if (entry != null)
        {
            images.AddRange(entry.images);
        }
    }
}
