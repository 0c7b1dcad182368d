using System;
using UnityEngine;
namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// Serializable so values stored per type survive Unity serialization.
    /// </summary>
    [Serializable]
    // Defines what value types can be written to a grid information layer.
    internal enum GridInformationType
    {
        Integer,
        String,
        Float,
        Double,
        UnityObject,
        Color,
    }
}
