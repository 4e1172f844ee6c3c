using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An AI profile prefab: the countries it is for and its handler components for peace and war.
/// </summary>
public class AIBehaviourObject : MonoBehaviour
{
    public List<string> countryNames = new List<string>();
    public List<ActionHandler> normalBehaviour = new List<ActionHandler>();
    public List<ActionHandler> warBehaviour = new List<ActionHandler>();

    [SerializeField]
    private Sprite iconSprite;
    [SerializeField]
    private string tooltipKey;

    public Sprite IconSprite { get { return iconSprite; } }
    public string TooltipKey { get { return tooltipKey; } }
}
