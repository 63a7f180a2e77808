using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Windows.DailyQuests
{
    /// <summary>
    /// The daily quests window, opened by the main screen's quest button: one entry per quest of
    /// the board, with its progress. The board is listed again when a claim's answer changes a
    /// quest or the board is loaded again.
    /// </summary>
    public class DailyQuestsWindowController : WindowControllerExtended
    {
        [Space(10)]
        public DailyQuestEntryDisplay EntryPrefab;
        public RectTransform ListParent;

        protected override void OnEnable()
        {
            base.OnEnable();

            Singleton<PlayfabManager>.Instance.SignalOnQuestboardLoaded.AddListener(Refresh);
            Singleton<PlayfabManager>.Instance.SignalOnQuestboardChanged.AddListener(OnQuestChanged);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardLoaded.RemoveListener(Refresh);
                Singleton<PlayfabManager>.Instance.SignalOnQuestboardChanged.RemoveListener(OnQuestChanged);
            }
        }

        public override void PrepareToOpenWindow(object context)
        {
            Refresh();
        }

        private void OnQuestChanged(bool flag, string id)
        {
            Refresh();
        }

        /// <summary>
        /// Rebuilds the entries from the board; with no board loaded the list stays empty.
        /// </summary>
        private void Refresh()
        {
            for (int i = ListParent.childCount - 1; i >= 0; --i)
            {
                Destroy(ListParent.GetChild(i).gameObject);
            }

            var board = Singleton<PlayfabManager>.Instance.Qboard;
            if (board == null || board.QuestsData == null)
            {
                return;
            }
            foreach (var quest in board.QuestsData)
            {
                Instantiate(EntryPrefab, ListParent, false).SetQuest(quest);
            }
        }
    }
}
