/*
 * Displays a sprite downloaded from URL on the object's SpriteRenderer and/or Image, showing
 * SpriteDefault until it arrives. Sprites go into a static cache keyed by URL, so a URL downloaded
 * once is shown immediately by any instance. A failed download while InternetChecker reports
 * offline arms a one-shot retry that Update runs after the connection returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.External_Assets.Utils
{
	public class LoadExternalTexture : MonoBehaviour 
	{
		public static Dictionary<string, Sprite> _CachedSprites = new Dictionary<string, Sprite>();
		private bool m_Loaded = false;

		private const float TIME_TO_CHECK_ITERNET = 7f;

		public Sprite SpriteDefault;
		public string URL = "http://images.earthcam.com/ec_metros/ourcams/fridays.jpg";
		public float pixelToUnits = 1f;

	    /// <summary>
	    /// Retry countdown in seconds; at or below zero no retry is pending, so -1 keeps Update
	    /// idle until a failed load sets 5.
	    /// </summary>
	    private float m_RefreshConection = -1f;
		private float m_CheckInternetConection = TIME_TO_CHECK_ITERNET;

		void OnEnable()
		{
			SetTextureAsych(URL);
		}

		void OnDisable()
		{
			StopAllCoroutines();
		}

		void SetSprite(Sprite sprite)
		{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			Image image = GetComponent<Image>();
		
			if(spriteRenderer != null)
			{
				spriteRenderer.sprite = sprite;
			}
			
			if(image != null)
			{
				image.sprite = sprite;
				image.SetNativeSize();
			}	
		}

		IEnumerator LoadTextureAsynch()
		{
			WWW www = new WWW (URL);
			yield return www;

			Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
			if (texture != null)
			{
				Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelToUnits);
			
				_CachedSprites[this.URL] = sprite;
				m_Loaded = true;
		
				SetSprite(sprite);
			}
			else 
			if(!string.IsNullOrEmpty(www.error))
			{
				// A failure while the checker still reports online arms no retry.
				if(!InternetChecker.Instance.IsInternetAvailable)
				{
					m_RefreshConection = 5f;
				}
			}
		}

		public void SetTextureAsych(string url)
		{
			m_Loaded = false;
			
			if(SpriteDefault != null)
				SetSprite(SpriteDefault);

			this.URL = url;
			// An empty URL keeps the default sprite and counts as loaded, so Update never retries
			// it.
			if (string.IsNullOrEmpty(URL))
			{
				// Default Sprite
				m_Loaded = true;
				return;
			}

			Sprite sprite = null;
			if (_CachedSprites.ContainsKey(url))
			{
				sprite = _CachedSprites[url];
				m_Loaded = true;
	
				SetSprite(sprite);
			}
			else if(this.isActiveAndEnabled)
			{
				StartCoroutine(LoadTextureAsynch());
			}
		}

		void Update()
		{
			// Example: an offline failure sets 5. Once the checker reports online, the load
			// restarts 5 seconds later. While still offline, the checker is asked to re-test every
			// 7 seconds.
			if(m_RefreshConection > 0 && !m_Loaded)
			{
				if(InternetChecker.Instance.IsInternetAvailable)
				{
					m_RefreshConection -= Time.deltaTime;
					if(m_RefreshConection <= 0)
					{
						StartCoroutine(LoadTextureAsynch());
					}
				}
				else
				{
					m_CheckInternetConection -= Time.deltaTime;
					if(m_CheckInternetConection <= 0)
					{
						InternetChecker.Instance.CheckConnection();
						m_CheckInternetConection = TIME_TO_CHECK_ITERNET;
					}
				}
			}
		}
	}
}
