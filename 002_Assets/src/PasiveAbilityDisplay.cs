/*
 * Fills the inherited ability display for a passive ability. The lock state comes from the card's
 * stored level, while localization terms are built from the card ID. The sprite comes from the
 * presets for the definition and slot.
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

public class PasiveAbilityDisplay : AbilityDisplay
{
    public TextMeshProUGUI UnlockLevelText;
    public GameObject LockShadow;

    public override void SetUp(Card card, Assets.Scripts.Windows.UpgradeCardController contoroller,int level,bool upgrade, int SelectedAbility)
    {
        base.SetUp(card, contoroller, level, upgrade,SelectedAbility);

        string abilityiD = card.ID.ToString();

        int unlockLevel = 1;
        bool unlocked = false;
        SpecialAbilityInfo info = card.Definition.GetSpecialAbility(SelectedAbility);
        if (info != null)
        {
            unlockLevel = info.AviableFromlevel;
            // Unlike the active display, this uses card.Data.Level rather than the level argument,
            // so a level preview does not change the lock state.
            unlocked = card.Data.Level >= unlockLevel;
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
            // An ID value N gives "Ability/NAbility" here and "Ability/NAbilityDesc" for the
            // description.
            Name.Term = "Ability/" + abilityiD + "Ability";
        }

        if (descriptionText)
        {
            descriptionText.Term = "Ability/" + abilityiD + "AbilityDesc";
        }

        if (Icon)
        {
            Icon.sprite = DorlaVia.Utils.Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(card.Definition, SelectedAbility);
        }

        if (paramsDesc)
        {
        }

    }


    /// <summary>
    /// Treats magnitudes below 1 as fractions: 0.25 gives 25 and -0.5 gives -50, while 1.5 is
    /// returned unchanged.
    /// </summary>
    float ConvertPercents(float Value)
    {
        if(Mathf.Abs(Value) < 1.0f)
        {
            Value *= 100;
            Value = Mathf.Round(Value);
        }
        return Value;
    }

    /// <summary>
    /// Always scales: 1.5 gives 150 and 0.125 gives 13 after rounding.
    /// </summary>
    float AsPercents(float Value)
    {
        Value *= 100;
        Value = Mathf.Round(Value);
        return Value;
    }
}
