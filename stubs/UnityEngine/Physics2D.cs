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
        [SerializeField] private Vector2 _offset;

        public Vector2 offset { get { return _offset; } set { _offset = value; } }
    }

    /// <summary>A box collider: a size around its offset.</summary>
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;

        public Vector2 size { get { return _size; } set { _size = value; } }
    }
}
