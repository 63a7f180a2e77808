/*
 * Rebuilds a list of past matches under this transform whenever PlayfabManager signals that its
 * history board has loaded. Existing rows are destroyed. A coroutine then instantiates one entry
 * per match, spreading the work over several frames. The loading pop-up is hidden when the rebuild
 * starts. The signal listener is tied to enable and disable, so a board that loads while this is
 * disabled is not shown.
 */
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Historyboard
{
    public class HistoryboardDisplayController : MonoBehaviour
    {
        public enum Showed
        {
            none,
            Global,
            YourPos
        }
        public ScrollRect scroll;
        public Showed showedLeaderBoard = Showed.YourPos;
        public Color ColorWin;
        public GameObject EntryPrefab;
        public GameObject LoadingPopUp;

        public Button GlobalButton;

        private void OnEnable()
        {
            Singleton<PlayfabManager>.Instance.SignalOnHistoryboardLoaded.AddListener(OnHistoryboardLoaded);
        }

        private void OnDisable()
        {
            Singleton<PlayfabManager>.Instance.SignalOnHistoryboardLoaded.RemoveListener(OnHistoryboardLoaded);
        }

        private void UpdateShowedLeaderBoard()
        {
            InitializeFromLeaderboard(Singleton<PlayfabManager>.Instance.board);
        }

        private void OnHistoryboardLoaded()
        {
            UpdateShowedLeaderBoard();
            // The pop-up is hidden as soon as the coroutine starts, while rows are still being
            // added over later frames.
            LoadingPopUp.SetActive(false);
        }
            

        private void InitializeFromLeaderboard(PlayfabManager.Historyboard historyboard)
        {
            // Children are removed from the last index down. Destroy takes effect at the end of
            // the frame, so old rows go before the new ones appear.
            for (int i = transform.childCount - 1; i >= 0; --i)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            StartCoroutine(setData(historyboard));   
        }

        private IEnumerator setData(PlayfabManager.Historyboard historyboard)
        {
            // Runs from the last match to the first, so Matches[Length - 1] becomes the top row.
            for (int i = historyboard.Matches.Length - 1; i >= 0 ; --i)
            {
                PlayfabManager.Match entry = historyboard.Matches[i];
                GameObject go = Instantiate(EntryPrefab, transform, false);
                HistoryboardEntryDisplay entryDisplay = go.GetComponent<HistoryboardEntryDisplay>();

                // When the player started the match, the player's name comes first; otherwise the
                // opponent's name does. The score follows the same order. For example, with Yscore
                // 2, Oscore 1 and Initiator true, the row reads "2:1". With Initiator false it
                // reads "1:2".
                string firstname = entry.Initiator ? Singleton<PlayfabManager>.Instance.PlayerName : entry.Oname;
                string secondname = entry.Initiator ? entry.Oname : Singleton<PlayfabManager>.Instance.PlayerName;
                string score = firstname == Singleton<PlayfabManager>.Instance.PlayerName ? entry.Yscore.ToString() + ":" + entry.Oscore.ToString() : entry.Oscore.ToString() + ":" + entry.Yscore.ToString();

                entryDisplay.Initialize(firstname,secondname,score,entry.Crowns, entry.OID, entry.Oname, entry.Revenge, entry.ID, entry.Country, entry.Initiator);
                // Yields one frame after each even index. For 5 matches (i = 4, 3, 2, 1, 0), it
                // pauses after 4, 2 and 0, so the rows arrive over three frames.
                if(i%2 == 0)
                    yield return null;
            }
        }
    }
}
