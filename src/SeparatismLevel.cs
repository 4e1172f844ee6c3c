using System;
using UnityEngine;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// One level of separatism, with its map colour.
    /// </summary>
    [Serializable]
    public class SeparatismLevel
    {
        [SerializeField]
        private string internalName;
        [SerializeField]
        private Color mapColor;

        public string InternalName { get { return internalName; } }
        public Color MapColor { get { return mapColor; } }

        /// <summary>The lowest level, which has nothing to calm down.</summary>
        public bool IsFirst { get; set; }
    }
}
