using System;
using UnityEngine;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// One level of separatism, with its map colour, the separatism value it starts from, the unrest
    /// it adds to the province and the money that calms it down.
    /// </summary>
    [Serializable]
    public class SeparatismLevel
    {
        [SerializeField]
        private string internalName;
        [SerializeField]
        private Color mapColor;
        [SerializeField]
        private float minimumValue;
        [SerializeField]
        private float anxiety;
        [SerializeField]
        private int calmDownCost;

        public string InternalName { get { return internalName; } }
        public Color MapColor { get { return mapColor; } }
        public float MinimumValue { get { return minimumValue; } }
        public float Anxiety { get { return anxiety; } }
        public int CalmDownCost { get { return calmDownCost; } }

        /// <summary>The lowest level, which has nothing to calm down.</summary>
        public bool IsFirst { get; set; }
    }
}
