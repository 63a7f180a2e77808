/*
 * Assigns a particle system's renderer a shared material chosen by two flags and a texture. Up to
 * four materials per texture are cached in a static dictionary, so every component with the same
 * texture and flag pair reuses one Material. OnEnable runs Init and then Refresh: Refresh builds
 * the needed variant on first use and assigns it as sharedMaterial, and OnDisable clears it.
 * During play, Update can destroy the GameObject once its particle system is no longer alive. A
 * second, plainer component does only that auto-destroy.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Assets.Main.src.app.components
{
    [RequireComponent(typeof (ParticleSystem))]
    [ExecuteInEditMode]
    public class ParticleSystemAdvanced : MonoBehaviour {
        
        /// <summary>
        /// Keyed by texture. Entries are added in Refresh and their materials are built lazily, so
        /// instances sharing a texture and flags share one Material object.
        /// </summary>
        public static Dictionary<Texture2D, MaterialStorage> DICTONARY = new Dictionary<Texture2D, MaterialStorage>();
        
        
		private ParticleSystem m_ParticleSystem;

		public bool _Colorize = true;
		public bool _BlendModeAdd;
		public bool _AutoDestroy = true;
		public Texture2D _Texture;
        private Color? m_Inicialized;

        private void OnEnable()	{
            Init();
            Refresh();
        }

	    public void Init()	    {
            if (m_Inicialized == null)
	        {
                m_Inicialized = new Color();
	        }
            m_ParticleSystem = GetComponent<ParticleSystem>();
	    }

	    private void OnDisable()	{
		    var renderer3 = GetComponent<Renderer>();		
	        renderer3.sharedMaterial = null;
	    }


	    private void OnDestroy()	{
            m_Inicialized = null;
	    }
        
		private void Refresh()	{
			// With no texture nothing is assigned, so the renderer keeps its current
			// sharedMaterial, which is null after an earlier OnDisable.
			if (_Texture != null) {
                if (!DICTONARY.ContainsKey(_Texture))
		        {
		            DICTONARY[_Texture] = new MaterialStorage();
		        }
                MaterialStorage storage = DICTONARY[_Texture];
			
			    Material sharedMaterial;
			    if(_Colorize){
				
				    // Example: _Colorize and _BlendModeAdd both true use the _ColorizeAdd slot,
				    // built from the colorize shader with MySrcMode and MyDstMode set; the non-add
				    // colorize variant leaves those ints unset.
				    if(_BlendModeAdd){
					    if(storage._ColorizeAdd == null){
						    var mtrl = new Material (Shader.Find("ts/fast/ColorizeBasic"));
						    mtrl.SetTexture("_MainTex", _Texture);
						    mtrl.SetInt("MySrcMode", 5);
						    mtrl.SetInt("MyDstMode", 1);
						    storage._ColorizeAdd = mtrl;
					    }
					    sharedMaterial = storage._ColorizeAdd;
				    }else{
					    if(storage._ColorizeNormal == null){
						    var mtrl = new Material (Shader.Find("ts/fast/ColorizeBasic"));
						    mtrl.SetTexture("_MainTex", _Texture);
						    storage._ColorizeNormal = mtrl;
					    }
					    sharedMaterial = storage._ColorizeNormal;
				    }
			    }else{
				
				    if(_BlendModeAdd){
					    if(storage._Add == null){
						    var mtrl = new Material (Shader.Find("ts/fast/SpriteAdd"));
						    mtrl.SetTexture("_MainTex", _Texture);
						    storage._Add = mtrl;
					    }
					    sharedMaterial = storage._Add;
				    }else{
					    if(storage._Normal == null){
						    var mtrl = new Material (Shader.Find("ts/fast/SpriteAlpha"));
						    mtrl.SetTexture("_MainTex", _Texture);
						    storage._Normal = mtrl;
					    }
					    sharedMaterial = storage._Normal;
				    }
		
			    }
            
                var renderer2 = GetComponent<Renderer>();
                renderer2.sharedMaterial = sharedMaterial;
            }    
        }
		
        // Update is called once per frame
        public void Update()
        {
            bool renderer = true;
            if (renderer && _AutoDestroy)
            {
                // Application.isPlaying stops edit-mode execution from destroying scene objects.
                // m_ParticleSystem is set only by Init, so OnEnable must have run first.
                if (Application.isPlaying && !m_ParticleSystem.IsAlive())
                {
                    Destroy(gameObject);
                }
            }


        }
    }

    public class MaterialStorage
    {
        public Material _Normal;
        public Material _Add;
        public Material _ColorizeAdd;
        public Material _ColorizeNormal;
    }

    public class ParticleSystemAutoDestroy : MonoBehaviour {
		
        ParticleSystem ps;
        
        public void Start(){
            ps = GetComponent<ParticleSystem>();
        }
        
        public void Update() {
            // Unity's object bool check skips the test until Start has assigned ps, or when no
            // ParticleSystem was found.
            if(ps && !ps.IsAlive()) {
                Destroy(gameObject);
            }
        }
    }
}
