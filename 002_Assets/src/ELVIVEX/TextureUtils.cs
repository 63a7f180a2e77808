/*
 * Tells whether a sprite uses only part of its texture, either because Unity packed it or because
 * its rect differs in size.
 */
using UnityEngine;

namespace ELVIVEX {

    public class TextureUtils {

        public static bool IsSubTexture(Sprite sprite) {
            if (sprite == null) {
                return false;
            }

            Rect rect = sprite.rect;
            Texture2D spriteTexture = sprite.texture;

            return spriteTexture != null && (sprite.packed || ((rect.width != spriteTexture.width || rect.height != spriteTexture.height)));
        }
    }
}
