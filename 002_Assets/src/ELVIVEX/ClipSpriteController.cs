/*
 * Clips a sprite to a normalized rectangle by giving its SpriteRenderer one of three shared
 * clipping materials, chosen by which axes are cropped, and passing the bounds through a
 * per-renderer MaterialPropertyBlock. OnEnable caches the renderer and sprite, finds where a
 * packed sprite sits inside its texture, converts the four normalized edges into texture-space U/V
 * bounds and then calls Refresh. Each property setter changes one edge, recomputes only that bound
 * and calls Refresh again. Refresh swaps the material only when the needed type differs from the
 * current one, and UpdateShaderValues writes only the bounds the chosen shader reads.
 */
using DorlaVia.Utils;
using UnityEngine;

namespace ELVIVEX {

    /// <summary>
    /// ExecuteInEditMode makes OnEnable run in the editor too, so clipping set in the inspector
    /// shows without entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(SpriteRenderer))]
    public class ClipSpriteController : MonoBehaviour {

        #region Internal Classes

        /// <summary>
        /// Horizontal, Vertical and Both double as indexes into the three-slot _materials array.
        /// Default and None fall outside it and go to the default branch of GetMaterial. None means
        /// no material has been picked yet, so the next Refresh always assigns one.
        /// </summary>
        private enum MaterialType {
            Horizontal = 0,
            Vertical = 1,
            Both = 2,
            Default = 3,
            None = 4,
        }

        #endregion

        #region Serialized Fields

        /// <summary>
        /// The four edges are fractions of the sprite, where 0 to 1 on both axes means no clipping.
        /// Range only limits the inspector slider; code setters go through the properties below.
        /// </summary>
        [Range(0f, 1f), SerializeField]
        private float _minX = 0f;

        [Range(0f, 1f), SerializeField]
        private float _maxX = 1f;

        [Range(0f, 1f), SerializeField]
        private float _minY = 0f;

        [Range(0f, 1f), SerializeField]
        private float _maxY = 1f;

        #endregion

        #region Public Fields

        /// <summary>
        /// Used when nothing is clipped; OnEnable creates one from the Sprites/Default shader if
        /// none is assigned.
        /// </summary>
        public Material DefaultMaterial;

        #endregion

        #region Publis Properties

        public float MinX {
            get {
                return _minX;
            }
            set {
                // The value goes through MathHelper.Saturate, and SetMinX then ignores it if it
                // equals the stored edge.
                SetMinX(MathHelper.Saturate(value));
            }
        }

        public float MaxX {
            get {
                return _maxX;
            }
            set {
                SetMaxX(MathHelper.Saturate(value));
            }
        }

        public float MinY {
            get {
                return _minY;
            }
            set {
                SetMinY(MathHelper.Saturate(value));
            }
        }

        public float MaxY {
            get {
                return _maxY;
            }
            set {
                SetMaxY(MathHelper.Saturate(value));
            }
        }

        /// <summary>
        /// Size in world units, from rect pixels divided by pixelsPerUnit; a 200x100 sprite at 100
        /// pixels per unit gives (2, 1).
        /// </summary>
        public Vector2 SpriteSize { get; private set; }

        #endregion

        #region Private Variables

        private MaterialType _currentMaterialType = MaterialType.None;

        private SpriteRenderer _renderer;
        private Sprite _sprite;

        /// <summary>
        /// Static, so all instances share the clipping materials and differ only through their
        /// property blocks.
        /// </summary>
        private static Material[] _materials;
        private MaterialPropertyBlock _mpBlock;

        private int MinUID;
        private int MaxUID;
        private int MinVID;
        private int MaxVID;

        /// <summary>
        /// Bounds in the coordinates the shader receives: for an unpacked sprite they equal the
        /// edges, for a packed one they are remapped into the sprite's region of the texture.
        /// </summary>
        private float _minU;
        private float _maxU;
        private float _minV;
        private float _maxV;

        /// <summary>
        /// Holds (x offset, width, y offset, height) of the sprite's region as fractions of the
        /// whole texture; it is only set when the sprite is packed.
        /// </summary>
        private Vector4 _subRect;
        private bool _isPacked;

        #endregion

        #region Public methods

        private void OnEnable() {
            _renderer = GetComponent<SpriteRenderer>();
            _sprite = _renderer.sprite;
            _isPacked = TextureUtils.IsSubTexture(_sprite);

            if (_isPacked) {
                Rect rect = _sprite.textureRect;
                Texture2D spriteTexture = _sprite.texture;

                float minU = rect.xMin;
                float subWidth = rect.width;

                float minV = rect.yMin;
                float subHeight = rect.height;

                float texWidth = spriteTexture.width;
                float texHeight = spriteTexture.height;

                // For example, a textureRect starting at x 256 with width 128 in a 1024-wide
                // texture stores 0.25 and 0.125 for x and y.
                _subRect = new Vector4(minU / texWidth, subWidth / texWidth, minV / texHeight, subHeight / texHeight);
            }

            SpriteSize = _sprite.rect.size / _sprite.pixelsPerUnit;

            MinUID = Shader.PropertyToID("_MinU");
            MaxUID = Shader.PropertyToID("_MaxU");
            MinVID = Shader.PropertyToID("_MinV");
            MaxVID = Shader.PropertyToID("_MaxV");

            if (DefaultMaterial == null) {
                DefaultMaterial = new Material(Shader.Find("Sprites/Default"));
            }

            // Resetting to None makes Refresh set a material and a fresh property block on every
            // enable, even if the type matches the previous one.
            _currentMaterialType = MaterialType.None;

            // These must run after _subRect is set, because packed sprites read it to remap the
            // edges.
            UpdateMinU();
            UpdateMaxU();
            UpdateMinV();
            UpdateMaxV();

            Refresh();
        }

        protected void OnDisable() {
            _renderer = null;
            _sprite = null;

            DefaultMaterial = null;

            _mpBlock = null;
        }

        #endregion

        #region Private Methods

        #region Material Handling

        /// <summary>
        /// Creates each clipping material lazily from its shader on first request and reuses it
        /// afterwards.
        /// </summary>
        private Material GetMaterial(MaterialType materialType) {
            if (_materials == null) {
                _materials = new Material[3];
            }

            int index = (int)materialType;

            switch (materialType) {
                case MaterialType.Horizontal:
                    if (_materials[index] == null) {
                        _materials[index] = new Material(Shader.Find("elvivex/ClipX"));
                    }
                    return _materials[index];

                case MaterialType.Vertical:
                    if (_materials[index] == null) {
                        _materials[index] = new Material(Shader.Find("elvivex/ClipY"));
                    }
                    return _materials[index];

                case MaterialType.Both:
                    if (_materials[index] == null) {
                        _materials[index] = new Material(Shader.Find("elvivex/ClipXY"));
                    }
                    return _materials[index];

                default:
                    return DefaultMaterial;
            }
        }

        private Material SetMaterial(MaterialType materialType) {
            Material mat = GetMaterial(materialType);
            _renderer.sharedMaterial = mat; //Set shared material so the shader affects every sprite using that material

            // mpBlock is created per instance so we can have separate clipping
            _mpBlock = new MaterialPropertyBlock(); 
            // Loads whatever the renderer's property block already holds, so values set by other
            // code are kept when this one is written back.
            _renderer.GetPropertyBlock(_mpBlock);

            _currentMaterialType = materialType;
            return mat;
        }

        #endregion

        #region Left, Right, Top and Bottom Button logic

        /// <summary>
        /// The early return avoids a Refresh when the edge has not changed.
        /// </summary>
        private void SetMinX(float value) {
            if (_minX == value) {
                return;
            }

            _minX = value;
            UpdateMinU();

            Refresh();
        }

        private void SetMaxX(float value) {
            if (_maxX == value) {
                return;
            }

            _maxX = value;
            UpdateMaxU();

            Refresh();
        }

        private void SetMinY(float value) {
            if (_minY == value) {
                return;
            }

            _minY = value;
            UpdateMinV();

            Refresh();
        }

        private void SetMaxY(float value) {
            if (_maxY == value) {
                return;
            }

            _maxY = value;
            UpdateMaxV();

            Refresh();
        }

        private void UpdateMinU() {
            if (_isPacked) {
                // With _subRect.x 0.25, width 0.125 and _minX 0.5, _minU is 0.25 + 0.125 * 0.5 =
                // 0.3125.
                _minU = _subRect.x + _subRect.y * _minX;
            } else {
                _minU = _minX;
            }
        }

        private void UpdateMaxU() {
            if (_isPacked) {
                _maxU = _subRect.x + _subRect.y * _maxX;
            } else {
                _maxU = _maxX;
            }
        }

        private void UpdateMinV() {
            if (_isPacked) {
                _minV = _subRect.z + _subRect.w * _minY;
            } else {
                _minV = _minY;
            }
        }

        private void UpdateMaxV() {
            if (_isPacked) {
                _maxV = _subRect.z + _subRect.w * _maxY;
            } else {
                _maxV = _maxY;
            }
        }

        /// <summary>
        /// Refreshes values after one or more left, right, top or bottom have been changed
        /// </summary>
        private bool Refresh() {
            bool materialChanged = false;

            // Full X and full Y use Default; only Y cropped uses Vertical; only X cropped uses
            // Horizontal; both cropped use Both. The returned flag is true only when the material
            // was swapped.
            if (_minX == 0 && _maxX == 1) {
                if (_minY == 0 && _maxY == 1) {
                    if (_currentMaterialType != MaterialType.Default) {
                        SetMaterial(MaterialType.Default);
                        materialChanged = true;
                    }
                } else {
                    if (_currentMaterialType != MaterialType.Vertical) {
                        SetMaterial(MaterialType.Vertical);
                        // This has to follow SetMaterial, since UpdateShaderValues switches on the
                        // new _currentMaterialType and writes into the block SetMaterial just
                        // created.
                        UpdateShaderValues();
                        materialChanged = true;
                    } else {
                        UpdateShaderValues();
                    }
                }
            } else {
                if (_minY == 0 && _maxY == 1) {
                    if (_currentMaterialType != MaterialType.Horizontal) {
                        SetMaterial(MaterialType.Horizontal);
                        UpdateShaderValues();
                        materialChanged = true;
                    } else {
                        UpdateShaderValues();
                    }
                } else {
                    if (_currentMaterialType != MaterialType.Both) {
                        SetMaterial(MaterialType.Both);
                        UpdateShaderValues();
                        materialChanged = true;
                    } else {
                        UpdateShaderValues();
                    }
                }
            }

            return materialChanged;
        }

        /// <summary>
        /// Default and None write nothing, because the default sprite material has no clipping
        /// properties.
        /// </summary>
        private void UpdateShaderValues() {
            switch (_currentMaterialType) {
                case MaterialType.Horizontal:
                    _mpBlock.SetFloat(MinUID, _minU);
                    _mpBlock.SetFloat(MaxUID, _maxU);
                    _renderer.SetPropertyBlock(_mpBlock);
                    break;

                case MaterialType.Vertical:
                    _mpBlock.SetFloat(MinVID, _minV);
                    _mpBlock.SetFloat(MaxVID, _maxV);
                    _renderer.SetPropertyBlock(_mpBlock);
                    break;

                case MaterialType.Both:
                    _mpBlock.SetFloat(MinUID, _minU);
                    _mpBlock.SetFloat(MaxUID, _maxU);
                    _mpBlock.SetFloat(MinVID, _minV);
                    _mpBlock.SetFloat(MaxVID, _maxV);
                    _renderer.SetPropertyBlock(_mpBlock);
                    break;
            }
        }

        #endregion

        #endregion
    }
} 
