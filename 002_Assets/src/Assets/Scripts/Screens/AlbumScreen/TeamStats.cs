/*
 * Shows the attack, midfield, defense and goalkeeper values and their sum as overall power. Each
 * text and addition reference is optional. OverallPowerNum keeps the last sum so
 * AdjustOverallValue can shift it without the four inputs. For example, UpdateValues(10, 20, 30,
 * 5) gives 65, and AdjustOverallValue(-5) then shows 60.
 */
using UnityEngine;

using TMPro;


namespace Assets.Scripts.Screens.AlbumScreen
{
    public class TeamStats : MonoBehaviour
    {
        public TextMeshProUGUI AttackValue;
        public QualityAdditionController AttackAddition;

        public TextMeshProUGUI MidfieldValue;
        public QualityAdditionController MidfieldAddition;

        public TextMeshProUGUI DefenseValue;
        public QualityAdditionController DefenseAddition;

        public TextMeshProUGUI GoalKeepValue;
        public QualityAdditionController GoalkeepAddition;

        public TextMeshProUGUI OverallPowerValue;
        public QualityAdditionController OverallAddition;

        public int OverallPowerNum
        {
            get;
            set;
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void UpdateValues(int attack, int midfield, int defense, int goalKeep)
        {
            if (AttackValue != null)
            {
                AttackValue.text = attack.ToString();
            }
            if (MidfieldValue != null)
            {
                MidfieldValue.text = midfield.ToString();
            }
            if (DefenseValue != null)
            {
                DefenseValue.text = defense.ToString();
            }
            if (GoalKeepValue != null)
            {
                GoalKeepValue.text = goalKeep.ToString();
            }
            // The sum is stored even when no overall text is assigned, so later adjustments start
            // from it.
            OverallPowerNum = attack + midfield + defense + goalKeep;
            if (OverallPowerValue != null)
            {
                OverallPowerValue.text = OverallPowerNum.ToString();
            }
        }

        public void HideAllAdditions()
        {
            if (AttackAddition != null)
            {
                // An addition of zero is used to clear each indicator.
                AttackAddition.SetAddition(0);
            }
            if (DefenseAddition != null)
            {
                DefenseAddition.SetAddition(0);
            }
            if (MidfieldAddition != null)
            {
                MidfieldAddition.SetAddition(0);
            }
            if (GoalkeepAddition != null)
            {
                GoalkeepAddition.SetAddition(0);
            }
            if (OverallAddition != null)
            {                
                OverallAddition.SetAddition(0);
            }            
        }

        public void AdjustOverallValue(int addition)
        {
            // Adds to the stored total rather than recomputing it, so repeated calls add up until
            // UpdateValues resets it.
            OverallPowerNum += addition;
            if (OverallPowerValue != null)
            {
                OverallPowerValue.text = OverallPowerNum.ToString();
            }
        }
    }
}
