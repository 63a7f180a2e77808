/*
 * Fills the inherited ability display for the active ability chosen by SelectedAbility at a given
 * level. It builds a SpecialAbility from the card definition's info, then sets the lock shadow,
 * unlock level, localized name and description terms, icon and cooldown. The description
 * parameters come from the ability's GetParamsAction. Every widget is optional and skipped when
 * unassigned.
 */
using Assets.Scripts;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Objects.SpecialAbility.Actions;

using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActiveAbilityDisplay : AbilityDisplay
{
    public TextMeshProUGUI UnlockLevelText;
    public GameObject LockShadow;
    public Localize Cooldown;
    public LocalizationParamsManager ParamCooldown;

    public override void SetUp(Card card, Assets.Scripts.Windows.UpgradeCardController contoroller, int level, bool levelUp, int SelectedAbility)
    {
        base.SetUp(card, contoroller, level, levelUp, SelectedAbility);

        string abilityiD = card.ID.ToString();

        int unlockLevel = 1;
        bool unlocked = false;
        SpecialAbility ability = null;
        // A null info means the card has no ability in this slot, and the early branch below
        // handles it.
        SpecialAbilityInfo info = card.Definition.GetSpecialAbility(SelectedAbility);
        if (info != null)
        {
            ability = new SpecialAbility(card.ID, info, level);
            unlockLevel = info.AviableFromlevel;
            // Unlock uses the level argument, not the card's stored level. For example,
            // AviableFromlevel 3 with level 2 leaves the ability locked, so the shadow shows and
            // the name is hidden.
            unlocked = level >= unlockLevel;
        }

        // Empty slot: no lock shadow, a generic "none" description, and no icon or cooldown. It
        // returns before any parameters are set.
        if (ability == null)
        {
            if (LockShadow)
            {
                LockShadow.SetActive(false);
            }

            if (descriptionText)
            {
                descriptionText.Term = "Ability/NoneDesc";
            }
            if (Icon)
                Icon.gameObject.SetActive(false);

            if (Cooldown)
            {
                Cooldown.gameObject.SetActive(false);
            }
            return;
        }


        if (LockShadow)
        {
            LockShadow.SetActive(!unlocked);
        }

        if (UnlockLevelText)
        {
            UnlockLevelText.text = unlockLevel.ToString();
        }

        if (Name)
        {
            Name.gameObject.SetActive(unlocked);
            // Terms are built from the action name: an action X gives "Ability/X" here and
            // "Ability/XSDDesc" for the description.
            Name.Term = "Ability/" + ability.InfoAbility.Action.ToString();
        }

        if (descriptionText)
        {
            descriptionText.Term = "Ability/" + ability.InfoAbility.Action.ToString() + "SDDesc";
        }

        if (Icon)
        {
            Sprite spr = DorlaVia.Utils.Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(ability.InfoAbility.Action,true);
            if (spr != null)
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = spr;
            }
            else
                Icon.gameObject.SetActive(false);
        }


        // Hidden first, then shown again below only when a cooldown text exists.
        if (Cooldown)
        {
            Cooldown.gameObject.SetActive(false);
        }


        // levelUp is passed through, so the parameter text may differ between normal and level-up
        // previews.
        DescParamText paramText = ability.GetParamsAction(level, levelUp);

        if (paramsDesc)
        {
            paramsDesc.SetParameterValue("PARAM1", paramText.Param1, true);
            paramsDesc.SetParameterValue("PARAM2", paramText.Param2, true);
            paramsDesc.SetParameterValue("PARAM3", paramText.Param3, true);
            paramsDesc.SetParameterValue("PARAM4", paramText.Param4, true);
        }

        // An empty Cooldown string means the ability has no cooldown to show.
        if(paramText.Cooldown != string.Empty)
        {
            if(ParamCooldown)
            {
                ParamCooldown.SetParameterValue("COOLDOWN", paramText.Cooldown, true);
            }

            if(Cooldown)
            {
                Cooldown.gameObject.SetActive(true);
            }
        }
        else
        {
            if(Cooldown)
            {
                Cooldown.gameObject.SetActive(false);
            }
        }

    }


}
