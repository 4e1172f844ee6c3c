using System;
using UnityEngine;

/// <summary>
/// A sprite drawn on a mesh on the map.
/// </summary>
public class SimpleSprite : MonoBehaviour
{
    public void SetSprite(Sprite sprite, bool resize)
    {
        throw new NotImplementedException();
    }

    public void SetColor(Color color)
    {
        throw new NotImplementedException();
    }
}
