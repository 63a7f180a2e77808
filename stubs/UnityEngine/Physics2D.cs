// Stand-in for Unity's 2D physics types (Unity engine): declared with the members the game calls;
// they keep their values and nothing collides.
using System;

namespace UnityEngine
{
    /// <summary>A set of layers (only held in fields by the game).</summary>
    [Serializable]
    public struct LayerMask
    {
    }

    /// <summary>Base of the 2D colliders.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    /// <summary>A box collider: a size around its offset.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }
}
