/*
 * Places a pickup in the world and reports when something enters its trigger collider. The
 * OnCollision event receives this object and its current Effect. Reset lets one instance be reused
 * for a new position and effect.
 */
using UnityEngine;
using Rnd = UnityEngine.Random;
using DorlaVia.ExtensionMethods;

namespace Assets.Scripts.Objects.PowerUp
{
	[RequireComponent(typeof(Collider2D))]
	public class PowerUpController : MonoBehaviour
	{
		public SpriteRenderer PowerUpIcon;

		public Effect Effect;
		public Transform ShadowTransform;
		[HideInInspector]
		public float FloorY;

		public delegate void OnCollisionAction(GameObject powerUp, Effect effect);
		public event OnCollisionAction OnCollision;

		private Transform _trans;

		private void Awake()
		{
			// Caches the transform for Reset, so Reset needs Awake to have run first.
			_trans = this.transform;
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			// Fires for any collider that enters the trigger; listeners must check what touched
			// it.
			if (OnCollision != null)
				OnCollision(this.gameObject, Effect);
		}

		public void Reset(Vector3 position, Effect effect)
		{
			_trans.position = position;
			this.Effect = effect;
			// The icon always follows the effect's IconSprite, so an effect with no sprite leaves
			// the icon blank.
			PowerUpIcon.sprite = effect.IconSprite;

			if(ShadowTransform != null)
				ShadowTransform.position = ShadowTransform.position.WithY(FloorY);
		}
	}
}
