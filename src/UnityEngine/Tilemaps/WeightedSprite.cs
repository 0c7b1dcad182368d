/*
 * Serializable pair of a sprite and an integer weight, editable in the inspector.
 */
using UnityEngine;
using System;
namespace UnityEngine.Tilemaps
{
    [Serializable]
    public struct WeightedSprite {
        public Sprite Sprite;
        public int Weight;
    }
}
