/*
 * Drives a card's ability badge: the icon, the cooldown countdown, a segmented fill bar and the
 * ready and skip markers. Setup and UpdateDefaultFill work from stored card data, while
 * UpdateMatchValues works from live match state. Both hide the whole object when no ability is
 * unlocked at the card's level. Otherwise they route active abilities to SetCooldown and passive
 * ones to SetPassive. SetCooldown records _cooldown before SetReady reads it, and SetFillBar keeps
 * the last separator count and rarity so it can skip reassigning sprites.
 */
using System;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Beebyte.Obfuscator;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardAbilityInfoDisplay : ACardElement
    {
        public Button Button;

        public Image Icon;
        
        public TextMeshProUGUI Text;

        public Image Fill;

        public Image FillPassive;

        public Image Frame;

        public Image Separator;

        public GameObject SkipUse;
        
        public GameObject Ready;

        /// <summary>
        /// Last cooldown given to SetCooldown. It starts above zero, so SetReady leaves SkipUse
        /// alone until a cooldown of 0 has been set.
        /// </summary>
        int _cooldown = 5;

        bool _ready;

        /// <summary>
        /// Rarity whose frame and separator styling SetFillBar last applied. It is reset to Common
        /// whenever the bar is hidden.
        /// </summary>
        PlayerRarityTag _setForRarity;

        /// <summary>
        /// Bar size the separator sprite was last picked for; -1 forces the next visible bar to
        /// pick one.
        /// </summary>
        int _setSeparatorForNum = -1;

        bool _showReady;

        public override void Setup(ICard card, CardViewConfig config, strange.extensions.signal.impl.Signal despawn, CardID cardid = CardID.Undefined)
        {
            // ShowOnly runs again after UpdateDefaultFill, so outside a match the countdown text,
            // fill and skip marker end up hidden.
            SetImage(Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(card.IDefinition, (CardData)null));
            UpdateDefaultFill(card);
            ShowOnly();
        }

        public void UpdateDefaultFill(ICard card)
        {
            // The ability is looked up by the card's selected ability and may be null.
            var abilityInfo = card.IDefinition.GetSpecialAbility(card.IData.SelectedAbility);
            // Unlock check, e.g. a level 3 card whose ability opens at level 4 hides the badge.
            if (abilityInfo != null && abilityInfo.AviableFromlevel <= card.IData.Level)
            {
                if (SpecialAbility.IsActiveAbility(abilityInfo))
                {
                    // Out of a match the cooldown shows as 0 (ready), with the full length taken
                    // from the card level.
                    SetCooldown(0, ActionActiveAbility.GetCooldownFromData(card.IData.Level, abilityInfo), card.IDefinition.Rarity);
                }
                else
                {
                    SetPassive(card.IDefinition.Rarity);
                }

                ShowOnly();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void UpdateMatchValues(MatchStatsCard MatchCard)
        {
            var ability = MatchCard.Ability;
            // Same unlock rule as UpdateDefaultFill, but using the level the card has in the
            // match.
            if (MatchCard.Ability != null && MatchCard.Ability.InfoAbility.AviableFromlevel <= MatchCard.Level)
            {
               
                SetImage(Singleton<LeveledCardPresets>.Instance.GetAbilitySprite(ability.InfoAbility.Action, true));
                if (MatchCard.ActiveAbility != null)
                {
                    // Button interactivity and the Ready marker are driven only when the card has
                    // a controller whose owner is not in the stack.
                    var directSet = MatchCard.Controller != null && MatchCard.Controller.owner != null && !MatchCard.Controller.owner.InStack;
                    SetCooldown(MatchCard.ActiveAbility.Cooldown, MatchCard.ActiveAbility.FullCooldown, Card.GetCachedCard(MatchCard.card).Definition.Rarity, directSet);
                }
                else
                {
                    SetPassive(Card.GetCachedCard(MatchCard.card).Definition.Rarity);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A null sprite hides the whole badge; otherwise it is shown, and the icon is assigned
        /// only when it differs.
        /// </summary>
        public void SetImage(Sprite image)
        {
            if (image == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
            
            if(Icon && Icon.sprite != image)
               Icon.sprite = image;
        }

        public void SetText(string text)
        {
            if (Text)
                Text.text = text;
        }

        /// <summary>
        /// The countdown is shown only for positive values; 0 or less hides the label.
        /// </summary>
        public void SetText(int time)
        {
            if (!Text)
                return;
            if (time > 0)
            {
                SetText(time.ToString());
                Text.gameObject.SetActive(true);
            }
            else
            {
                Text.gameObject.SetActive(false);
            }
            
        }

        /// <summary>
        /// SkipUse changes only while the cooldown is 0: ready hides it, not ready shows it. With a
        /// cooldown still running, it keeps its previous state.
        /// </summary>
        public void SetReady(bool ready)
        {
            _ready = ready;
            if (!SkipUse)
                return;
            if (_ready && _cooldown == 0)
            {
                SkipUse.SetActive(false);
            }
            else if (_cooldown == 0)
            {
                SkipUse.SetActive(true);
            }
        }

        /// <summary>
        /// Switches the badge to active mode: the fill and separator are shown and the passive fill
        /// is hidden.
        /// </summary>
        public void SetCooldown(int time, int max, PlayerRarityTag rarity, bool setReady = false)
        {
            if(Fill)
                Fill.gameObject.SetActive(true);
            if(Separator)
                Separator.gameObject.SetActive(true);
            if(FillPassive)
                FillPassive.gameObject.SetActive(false);
            // Must be stored before SetReady below, which checks it.
            _cooldown = time;
            SetText(time);
            SetFillBar(time, max,rarity);

            // With setReady, time 2 disables the button and clears ready, while time 0 enables it
            // and sets ready. Without it, the Ready marker is simply hidden.
            if (setReady)
            {
                if (time > 0)
                {
                    if (Button != null)
                        Button.interactable = false;
                    SetReady(false);
                }
                else
                {
                    if (Button != null)
                        Button.interactable = true;
                    SetReady(true);
                }

                if (this.Ready != null)
                    this.Ready.SetActive(_cooldown <= 0);
            }
            else
            {
                if (Ready != null)
                    Ready.SetActive(false);
            }
        }

        /// <summary>
        /// Passive mode hides the cooldown fill and separator and shows the frame with the rarity's
        /// bar sprite. It also shows the passive fill tinted with the rarity's background colour.
        /// </summary>
        public void SetPassive(PlayerRarityTag rarity)
        {
           
            Sprite sprite = null;
            if(Fill)
                Fill.gameObject.SetActive(false);
            if(Separator)
                Separator.gameObject.SetActive(false);
            if(Frame)
                Frame.gameObject.SetActive(true);
            var color = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(rarity);
            
            sprite = Singleton<LeveledCardPresets>.Instance.GetCooldownBar(rarity);
            
            // Frame is optional here, like the other images.
            if(Frame)
                Frame.sprite = sprite;

            if (this.Ready != null)
                Ready.SetActive(false);
            
            if (FillPassive)
            {
                FillPassive.gameObject.SetActive(true);
                FillPassive.color = color;
            }
            else
                Debug.LogError("Not set fill passive");
        }

        /// <summary>
        /// Draws the cooldown bar only when both Frame and Separator are assigned; otherwise it
        /// hides the bar and resets both caches.
        /// </summary>
        private void SetFillBar(int time, int max, PlayerRarityTag rarity)
        {
            var show = (Frame && Separator);

            if (!show)
            {
                if(Fill)
                    Fill.gameObject.SetActive(false);
                if (Frame)
                {
                    Frame.gameObject.SetActive(false);
                    // Common styling is reapplied only when the cached rarity differs, so repeated
                    // hidden calls do not reassign it.
                    if(_setForRarity!=PlayerRarityTag.Common)
                     Frame.sprite = Singleton<LeveledCardPresets>.Instance.CoolDownBarForCommonCard;
                }

                if (Separator)
                {
                    Separator.gameObject.SetActive(false);
                    if (_setForRarity != PlayerRarityTag.Common)
                        Separator.color = Singleton<LeveledCardPresets>.Instance.ColorForCommonCard;
                }
                
                _setForRarity = PlayerRarityTag.Common;
                _setSeparatorForNum = -1;
                return;
            }
            
            Frame.gameObject.SetActive(true);
            if(Fill)
                Fill.gameObject.SetActive(true);
            
            // The separator is rebuilt when the bar size changes, and handled every time for sizes
            // of 1 or less, which hide it.
            if (max != _setSeparatorForNum || max <= 1)
            {
                _setSeparatorForNum = max;
                if (max <= 1)
                {

                    Separator.gameObject.SetActive(false);
                }
                else
                {
                    Sprite spr = null;
                    // Only sizes 2 to 5 have separator sprites. Any other size logs an error and
                    // leaves the separator as it was.
                    switch (max)
                    {
                        case 2:
                            spr = Singleton<LeveledCardPresets>.Instance.Separator2;
                            break;
                        case 3:
                            spr = Singleton<LeveledCardPresets>.Instance.Separator3;
                            break;
                        case 4:
                            spr = Singleton<LeveledCardPresets>.Instance.Separator4;
                            break;
                        case 5:
                            spr = Singleton<LeveledCardPresets>.Instance.Separator5;
                            break;
                        default:
                            Debug.LogError("Set separator for " + max);
                            break;
                    }

                    if (spr != null)
                    {
                        Separator.gameObject.SetActive(true);
                        Separator.sprite = spr;
                    }
                }
            }
            
            Sprite sprite = null;
            var color = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(rarity);
            
            sprite = Singleton<LeveledCardPresets>.Instance.GetCooldownBar(rarity);
            _setForRarity = rarity;

            Separator.color = color;
            Frame.sprite = sprite;

            
            if (Fill)
            {
                if (max > 0)
                {
                    // Fill runs from 0.1 when just used to 0.9 when ready, e.g. time 3 of max 5
                    // gives 0.8 * 0.4 + 0.1 = 0.42.
                    Fill.fillAmount = ((0.8f) * ((float)(max - time) / (float)max)) + (0.1f);
                }
                else
                {
                    // A max of 0 would divide by zero, so the fill is emptied instead.
                    Fill.fillAmount = 0f;
                }
            }
        }

        /// <summary>
        /// Resets to a static look: the button is clickable, and the countdown, fill and skip
        /// marker are hidden.
        /// </summary>
        internal void ShowOnly()
        {
            if (Button)
                Button.interactable = true;
            if (Text)
                Text.gameObject.SetActive(false);
            if (Fill)
                Fill.gameObject.SetActive(false);
            if(SkipUse)
                SkipUse.gameObject.SetActive(false);
        }
    }
}
