using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.DailyQuests
{
    /// <summary>
    /// One quest of the daily quests window: its name (the quest's id is its term), progress and
    /// reward. The claim button shows only while the quest is finished and not yet claimed; it
    /// claims the reward on the server, whose answer reaches the window through the quest board.
    /// </summary>
    public class DailyQuestEntryDisplay : MonoBehaviour
    {
        public Localize QuestName;
        public TextMeshProUGUI ProgressText;
        public Image ProgressBar;
        public TextMeshProUGUI RewardText;
        public Button ClaimButton;

        private QuestboardPlayfab.Quest _quest;

        public void OnEnable()
        {
            ClaimButton.onClick.AddListener(OnClaimClicked);
        }

        public void OnDisable()
        {
            ClaimButton.onClick.RemoveListener(OnClaimClicked);
        }

        public void SetQuest(QuestboardPlayfab.Quest quest)
        {
            _quest = quest;

            if (QuestName)
                QuestName.Term = quest.id;
            // Example: value 2 of threshold 5 reads "2/5" and fills the bar to 0.4.
            if (ProgressText)
                ProgressText.text = string.Format("{0}/{1}", quest.value, quest.threshold_value);
            if (ProgressBar)
                ProgressBar.fillAmount = (float)quest.value / quest.threshold_value;
            if (RewardText)
                RewardText.text = quest.reward.ToString();

            ClaimButton.gameObject.SetActive(quest.value >= quest.threshold_value && !quest.claimed);
        }

        private void OnClaimClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            QuestboardPlayfab.instance.ClaimQuest(_quest.id, _quest.reward, false);
        }
    }
}
