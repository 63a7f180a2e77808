/*
 * Serializable sprite array; GetSprite returns the first sprite when the index is past the end.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	[System.Serializable]
	public class PlayerAvatarDefinition
	{
		public Sprite[] CardSprites;

		public Sprite GetSprite(int index)
		{
			if (CardSprites.Length > index)
			{
				return CardSprites[index];
			}
			else
			{
				return CardSprites[0];
			}
		} 
	}
}
