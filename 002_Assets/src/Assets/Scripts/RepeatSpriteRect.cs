/*
 * Tiles the SpriteRenderer's sprite over the Dimensions rectangle by building a grid of child
 * GameObjects, each with its own SpriteRenderer copying the sprite, sorting and colour, and then
 * hiding the original renderer. ResetTiles lays the grid out and Clear destroys it, and both pick
 * Destroy or DestroyImmediate so they work at runtime and in edit mode through the inspector
 * buttons. When ResetTilesOnEnable is set, enabling rebuilds the grid and disabling tears it down.
 * The cached component references are dropped on disable, so the next rebuild fetches them again.
 */
using DorlaVia.EditorUtils.EditorAttributes;
using UnityEngine;

namespace Assets.Scripts
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class RepeatSpriteRect : MonoBehaviour
    {
        /// <summary>
        /// Serialized but hidden, so tiles created in edit mode stay referenced with the object and
        /// Clear can still destroy them later.
        /// </summary>
        [SerializeField][HideInInspector]
        GameObject[] _tiles;
        Transform _transform;
        SpriteRenderer _spriteRenderer;
        Sprite _sprite;

        public bool InvertedY;
        public Rect Dimensions = new Rect();
        public bool ResetTilesOnEnable = true;

        public SpriteRenderer SpriteRenderer => GetComponent<SpriteRenderer>();

        private void OnEnable()
        {
            if (ResetTilesOnEnable)
            {
                ResetTiles();
            }
        }

        private void OnDisable()
        {
            if (ResetTilesOnEnable)
            {
                Clear();
            }
            _spriteRenderer = null;
            _sprite = null;
            _transform = null;
        }

        [ShowAsButton]
        public void ResetTiles()
        {
            //Make sure all variables are not null
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (_sprite == null)
            {
                _sprite = _spriteRenderer.sprite;
            }

            if (_transform == null)
            {
                _transform = GetComponent<Transform>();
            }

            float spriteWidth = _sprite.bounds.size.x;
            float spriteHeight = _sprite.bounds.size.y;

            // One extra tile per axis makes the grid cover at least the whole rectangle; for
            // example, width 5 with a sprite width of 2 gives (int)2.5 + 1 = 3 columns, which span
            // 6 units.
            int horizontalCount = (int)(Dimensions.width / spriteWidth) + 1;
            int verticalCount = (int)(Dimensions.height / spriteHeight) + 1;

            int totalCount = verticalCount * horizontalCount;

            // The full grid height, used only to shift the tiles down when InvertedY is set.
            float height = verticalCount * spriteHeight;

            Clear();

            _tiles = new GameObject[totalCount];

            // A template object that Instantiate copies for each tile; it is discarded after the
            // loop.
            GameObject go = new GameObject("TileSprite");
            var sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = _spriteRenderer.sprite;
            sr.sortingLayerID = _spriteRenderer.sortingLayerID;
            sr.sortingOrder = _spriteRenderer.sortingOrder;
            sr.color = _spriteRenderer.color;

            GameObject tempGo;
            Transform t;
            Vector3 v = new Vector3();

            int arrayPos = 0;

            for (int y = 0; y < verticalCount; y++)
            {
                for (int x = 0; x < horizontalCount; x++)
                {
                    tempGo = Instantiate(go);
                    _tiles[arrayPos] = tempGo;
                    t = tempGo.transform;
                    // Each tile sits at the rectangle origin plus its column and row offset, with
                    // y raised by one sprite height; with 2-unit sprites, row 1 lands at
                    // Dimensions.y + 4.
                    v.Set(Dimensions.x + spriteWidth * x, Dimensions.y + spriteHeight * y + spriteHeight, 0);
                    if (InvertedY)
                    {
                        // Moving down by the whole grid height makes the rows extend below the
                        // origin instead of above it.
                        v.y -= height;
                    }
                    t.parent = _transform;
                    t.localPosition = v;
                    arrayPos++;
                }
            }

            // The template is deactivated first so that it stays hidden until a deferred Destroy
            // takes effect during play.
            go.SetActive(false);
            if (Application.isPlaying)
                Destroy(go);
            else
                DestroyImmediate(go);

            // The tiles now draw the sprite, so the source renderer is turned off to avoid drawing
            // it twice.
            _spriteRenderer.enabled = false;
        }

        [ShowAsButton]
        public void Clear()
        {
            //Destroy all tile gameObjects
            if (_tiles != null)
            {
                // Destroy is deferred and meant for play mode, while edit-mode removal needs
                // DestroyImmediate.
                for (int i = 0; i < _tiles.Length; i++)
                {
                    if (Application.isPlaying)
                        Destroy(_tiles[i]);
                    else
                        DestroyImmediate(_tiles[i]);
                }
            }

            //Clear the array
            _tiles = null;
        }
    }
}
