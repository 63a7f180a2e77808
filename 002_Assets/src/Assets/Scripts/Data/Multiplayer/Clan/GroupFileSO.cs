/*
 * Save object that remembers the chat FileData last loaded; WriteDefaults resets it to null,
 * meaning no chat file is recorded.
 */
using Assets.Scripts.Playfab;
using DorlaVia.Saving;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    public class GroupFileSO : ASaveObject
    {
        public FileData ChatFileLastLoaded;

        #region -=ASaveObjcet=-

        public override void WriteDefaults()
        {
            ChatFileLastLoaded = null;
        }
        
        #endregion
    }
}
