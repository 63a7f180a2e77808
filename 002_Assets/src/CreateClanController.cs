/*
 * Runs one window used both to create a clan and to edit an existing clan's settings.
 * PrepareToOpenWindow picks the mode: a ClanData context loads that clan into the controls, and
 * anything else resets them for creation. ShowWindow connects the pickers, buttons, name field and
 * the server's creation event to handlers. HideWindow removes the subscriptions for the buttons,
 * badge pickers, name field and creation event. Five pickers each write one slot of
 * Badge.UsedIndexes and redraw the badge, whose hash is what gets sent. TryCreateClan charges the
 * fee locally and calls ClanPlayFab, and the reply arrives later in ClanCreationResponse.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Extensions;
using Facebook.Unity;
using DorlaVia.I2Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreateClanController : WindowControllerExtended
{

    /// <summary>
    /// Used only in create mode; in edit mode this field is hidden and TextFixedName shows the clan
    /// name.
    /// </summary>
    [Space(10)]
    public TMP_InputField ClanName;

    /// <summary>
    /// UsedIndexes holds the five badge choices, and GetHash packs them into the int sent as flag
    /// data.
    /// </summary>
    public BadgeShow Badge;
    /// <summary>
    /// Button0 to Button4 each drive one UsedIndexes slot: background colour, pattern, pattern
    /// colour, symbol, symbol colour.
    /// </summary>
    public ScrollingButtons Button0;
    public ScrollingButtons Button1;
    public ScrollingButtons Button2;
    public ScrollingButtons Button3;
    public ScrollingButtons Button4;

    /// <summary>
    /// Index 0 means private and index 1 means public, both when sending and in LoadClanData.
    /// </summary>
    public ScrollingButtons ClanTypePicker;
    public I2.Loc.Localize ClanTypeLocalized;
    public ScrollingButtons ClanFactionPicker;
    public I2.Loc.Localize ClanFactionLocalized;
    public ScrollingButtons TrophiesRequiredPicker;

    public Button CreateButton;
    public Button CloseButton;
    public Button ChangeButton;

    public I2TermSelector TermPrivate;
    public I2TermSelector TermPublic;

    /// <summary>
    /// These error terms are written to ErrorTextLocalized by local name validation, TryCreateClan
    /// and ClanCreationResponse.
    /// </summary>
    public I2TermSelector TermEmptyName;
    public I2TermSelector TermNameTaken;
    public I2TermSelector TermUserAlreadyInClan;
    public I2TermSelector TermNoClanId;
    public I2TermSelector TermUserToAddMissingId;
    public I2TermSelector TermClanIsFull;
    public I2TermSelector TermUknownError;
    public I2TermSelector TermInsufficientFunds;

    public I2.Loc.Localize ErrorTextLocalized;
    public TextMeshProUGUI ErrorText;

    public TextMeshProUGUI TextFixedName;
    public GameObject CreateClanTitle;
    public GameObject ChangeSettingTitle;

    /// <summary>
    /// Crowns required are the picker index times this step, so index 3 sends 600. LoadClanData
    /// reverses this with integer division, so a CrownLimit of 650 shows as index 3 (600).
    /// </summary>
    public int TrophiesStep = 200;
    /// <summary>
    /// Set only in edit mode; ChangeClanSettings reads its ClanID.
    /// </summary>
    private ClanData clan;

    public CreateClanController()
    {

    }


    /// <summary>
    /// The type picker is set to public before the mode is chosen, so create mode starts public;
    /// edit mode then overwrites it from the clan.
    /// </summary>
    public override void PrepareToOpenWindow(object context)
    {
        ClanTypePicker.CurrentIndex = 1;
        if (context is ClanData)
        {
            SetWindowType(false);
            clan = (ClanData)context;
            LoadClanData();
        }
        else
        {
            SetWindowType(true);
        }
    }

    /// <summary>
    /// Returns quietly if a required control is missing. With an empty name it shows the error term
    /// and sends nothing.
    /// </summary>
    public void TryCreateClan()
    {

        if (Badge == null) return;
        if (ClanName == null) return;
        if (ClanTypePicker == null) return;
        if (TrophiesRequiredPicker == null) return;

        if (ClanName.text.Length == 0)
        {
            ErrorTextLocalized.Term = TermEmptyName.Term;
            return;
        }

        // If the player cannot afford the fee, the shop opens on the tab for the fee's currency
        // and nothing is spent or sent.
        CurrencyAmount price = Currency.GetPrice(PriceNames.CreateClanFee);

        // not enough money;

        if (!Currency.Instance.HasEnoughCurrency(price))
        {
            switch (price.ID)
            {
                case CurrencyID.Diamonds:
                    WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
                    break;
                case CurrencyID.Coins:
                    WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
                    break;
                default:
                    WindowExt.ShowShop();
                    break;
            }

            return;
        }

        int flagData = Badge.GetHash();
        var clanName = ClanName.text;
        var isPrivate = ClanTypePicker.CurrentIndex == 0;
        // For example, picker index 2 with the default step requires 400 crowns.
        var crownsToJoin = TrophiesRequiredPicker.CurrentIndex * TrophiesStep;
        var clanFaction = ClanFactionPicker.CurrentIndex;

        // The fee is deducted locally before the server answers. On any error reply,
        // ClanCreationResponse asks PlayfabManager to resync data.
        Currency.Instance.SpendCurrencyLocal(price);

        ClanPlayFab.Instance.CreateClanFunction(clanName, flagData, isPrivate, crownsToJoin, clanFaction);
    }

    /// <summary>
    /// Fills every picker label from the current indexes and clears any leftover error text.
    /// </summary>
    private void Start()
    {
        SetText();
        ErrorText.text = string.Empty;
    }


    /// <summary>
    /// ItemsCount comes from the badge data arrays, so each picker's range and its "n/m" label
    /// match the available colours, patterns and symbols.
    /// </summary>
    protected override void ShowWindow()
    {
        if (Button0)
        {
            Button0.SignalOnIndexChanged.AddListener(SetBGColorIndex);
            Button0.ItemsCount = Badge.data.Colors.Length;
        }
        if (Button1)
        {
            Button1.SignalOnIndexChanged.AddListener(SetPatternIndex);
            Button1.ItemsCount = Badge.data.Patterns.Length;
        }
        if (Button2)
        {
            Button2.SignalOnIndexChanged.AddListener(SetPatternColorIndex);
            Button2.ItemsCount = Badge.data.Colors.Length;
        }
        if (Button3)
        {
            Button3.SignalOnIndexChanged.AddListener(SetSymbolIndex);
            Button3.ItemsCount = Badge.data.Symbols.Length;
        }
        if (Button4)
        {
            Button4.SignalOnIndexChanged.AddListener(SetSymbolColorIndex);
            Button4.ItemsCount = Badge.data.Colors.Length;
        }

        if (CreateButton)
        {
            CreateButton.onClick.AddListener(TryCreateClan);
            // Buttons are made interactable again here because ChangeClanSettings disables Change
            // and Close.
            CreateButton.interactable = true;
        }
        if (TrophiesRequiredPicker)
        {
            TrophiesRequiredPicker.SignalOnIndexChanged.AddListener(ChangeTrophiesRequirementText);
        }
        if (ClanTypePicker)
        {
            ClanTypePicker.SignalOnIndexChanged.AddListener(ChangeClanTypeText);
        }
        // The result of CreateClanFunction comes back through this event as an int code.
        ClanPlayFab.Instance.OnTryClanCreated.AddListener(ClanCreationResponse);

        if (ClanName)
            ClanName.onEndEdit.AddListener(LocalNameValidation);

        if (CloseButton)
        {
            CloseButton.onClick.AddListener(OnCloseButtonClicked);
            CloseButton.interactable = true;
        }


        if(ChangeButton)
        {
            ChangeButton.onClick.AddListener(ChangeClanSettings);
            ChangeButton.interactable = true;
        }

        if(ClanFactionPicker)
        {
            ClanFactionPicker.SignalOnIndexChanged.AddListener(ChangeFaction);
        }
    }


    protected override void HideWindow()
    {
        if (Button0)
        {
            Button0.SignalOnIndexChanged.RemoveListener(SetBGColorIndex);
        }

        if (Button1)
        {
            Button1.SignalOnIndexChanged.RemoveListener(SetPatternIndex);

        }

        if (Button2)
        {
            Button2.SignalOnIndexChanged.RemoveListener(SetPatternColorIndex);

        }

        if (Button3)
        {
            Button3.SignalOnIndexChanged.RemoveListener(SetSymbolIndex);

        }
        if (Button4)
        {
            Button4.SignalOnIndexChanged.RemoveListener(SetSymbolColorIndex);

        }

        if (CreateButton)
        {
            CreateButton.onClick.RemoveListener(TryCreateClan);
        }
        if (TrophiesRequiredPicker)
        {
            TrophiesRequiredPicker.SignalOnIndexChanged.RemoveListener(ChangeTrophiesRequirementText);

        }
        if (ClanTypePicker)
        {
            ClanTypePicker.SignalOnIndexChanged.RemoveListener(ChangeClanTypeText);
        }
        if (ClanPlayFab.Instance)
            ClanPlayFab.Instance.OnTryClanCreated.RemoveListener(ClanCreationResponse);

        if (ClanName)
            ClanName.onEndEdit.RemoveListener(LocalNameValidation);

        if (CloseButton)
            CloseButton.onClick.RemoveListener(OnCloseButtonClicked);

        if (ChangeButton)
            ChangeButton.onClick.RemoveListener(ChangeClanSettings);
    }



    /// <summary>
    /// Create mode loads a fixed default hash into the badge and copies its decoded indexes into
    /// the pickers. Both modes then show either the create controls (Create button, name input,
    /// create title) or the edit controls (Change button, fixed name, settings title).
    /// </summary>
    private void SetWindowType(bool creating)
    {
        if (creating)
        { 
            if (Badge)
                Badge.SetupFlagFromHash(902060105);
            if (Button0)
                Button0.CurrentIndex = Badge.UsedIndexes[0];
            if (Button1)
                Button1.CurrentIndex = Badge.UsedIndexes[1];
            if (Button2)
                Button2.CurrentIndex = Badge.UsedIndexes[2];
            if (Button3)
                Button3.CurrentIndex = Badge.UsedIndexes[3];
            if (Button4)
                Button4.CurrentIndex = Badge.UsedIndexes[4];
        }

        if (CreateButton)
            CreateButton.gameObject.SetActive(creating);
        if (ChangeButton)
            ChangeButton.gameObject.SetActive(!creating);
        if (TextFixedName)
            TextFixedName.gameObject.SetActive(!creating);
        if (ClanName)
            ClanName.gameObject.SetActive(creating);
        if (ChangeSettingTitle)
            ChangeSettingTitle.SetActive(!creating);
        if(CreateClanTitle)
            CreateClanTitle.SetActive(creating);
    }

    /// <summary>
    /// Sends the current badge hash, type, crown requirement and faction for the loaded clan using
    /// the same mappings as TryCreateClan, without charging a fee. Change and Close stay disabled
    /// until ShowWindow runs again.
    /// </summary>
    private void ChangeClanSettings()
    {
        ChangeButton.interactable = false;
        CloseButton.interactable = false;
       
        ClanPlayFab.Instance.SaveClanSettings(clan.ClanID, Badge.GetHash(), ClanTypePicker.CurrentIndex == 0, TrophiesRequiredPicker.CurrentIndex * TrophiesStep, ClanFactionPicker.CurrentIndex);
    }

    private void ChangeClanSettingsResponse(int errorID)
    {
    }

    /// <summary>
    /// Each of the five badge handlers updates its picker label, stores the index in its
    /// UsedIndexes slot, then redraws the badge through SetupFlag.
    /// </summary>
    private void SetBGColorIndex(int i)
    {
        ChangeBadgePickerText(Button0, i);
        Badge.UsedIndexes[0] = i;
        Badge.SetupFlag();
    }

    private void SetPatternIndex(int i)
    {
        ChangeBadgePickerText(Button1, i);
        Badge.UsedIndexes[1] = i;
        Badge.SetupFlag();
    }

    private void SetPatternColorIndex(int i)
    {
        ChangeBadgePickerText(Button2, i);
        Badge.UsedIndexes[2] = i;
        Badge.SetupFlag();
    }

    private void SetSymbolIndex(int i)
    {
        ChangeBadgePickerText(Button3, i);
        Badge.UsedIndexes[3] = i;
        Badge.SetupFlag();
    }

    private void SetSymbolColorIndex(int i)
    {
        ChangeBadgePickerText(Button4, i);
        Badge.UsedIndexes[4] = i;
        Badge.SetupFlag();
    }

    /// <summary>
    /// Shows crowns rather than the index; for example, index 2 displays "400".
    /// </summary>
    private void ChangeTrophiesRequirementText(int index)
    {
        TrophiesRequiredPicker.displayedText.text = (index * TrophiesStep).ToString();
    }

    /// <summary>
    /// Indices other than 0 and 1, or a missing term selector, leave the label unchanged.
    /// </summary>
    private void ChangeClanTypeText(int i)
    {
        if (i == 0)
        {
            if (TermPrivate == null) return;

            ClanTypeLocalized.Term = TermPrivate.Term;
        }
        else if (i == 1)
        {
            if (TermPublic == null) return;

            ClanTypeLocalized.Term = TermPublic.Term;
        }
    }

    /// <summary>
    /// The faction index is looked up as race data. If it has no localization, an error is logged
    /// and the label keeps its previous term.
    /// </summary>
    private void ChangeFaction(int index)
    {
        RaceData data = LeveledCardPresets.Instance.GetRaceData(index);

        if (data != null && data.Localization != null)
        {
            ClanFactionLocalized.Term = data.Localization.Term;
        }
        else
        {
            Debug.LogError("Not set localization for clan faction index: " + index);
        }
    }

    /// <summary>
    /// Code 0 means success and closes the window. Other codes are matched to the ClanCreationError
    /// constants, and any unmatched code shows the unknown-error term.
    /// </summary>
    private void ClanCreationResponse(int i)
    {
        if (i == 0)
            SuccesfullCreation();
        else
        {
            switch (i)
            {
                case ClanPlayFab.ClanCreationError.NoName:
                    ErrorTextLocalized.Term = TermEmptyName.Term;
                    break;
                case ClanPlayFab.ClanCreationError.UserAlreadyInClan:
                    ErrorTextLocalized.Term = TermUserAlreadyInClan.Term;
                    break;
                case ClanPlayFab.ClanCreationError.NameTaken:
                    ErrorTextLocalized.Term = TermNameTaken.Term;
                    break;
                case ClanPlayFab.ClanCreationError.NoClan:
                    ErrorTextLocalized.Term = TermNoClanId.Term;
                    break;
                case ClanPlayFab.ClanCreationError.NoUserToJoin:
                    ErrorTextLocalized.Term = TermUserToAddMissingId.Term;
                    break;
                case ClanPlayFab.ClanCreationError.ClanIsFull:
                    ErrorTextLocalized.Term = TermClanIsFull.Term;
                    break;
                case ClanPlayFab.ClanCreationError.InsufficientFunds:
                    ErrorTextLocalized.Term = TermInsufficientFunds.Term;
                    break;
                default:
                    ErrorTextLocalized.Term = TermUknownError.Term;
                    break;
            }
            // Runs after every error reply, following the local fee deduction in TryCreateClan.
            DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.ResyncData();
        }
    }

    /// <summary>
    /// Records the creation in Firebase analytics before closing the window.
    /// </summary>
    private void SuccesfullCreation()
    {
        FirebaseManager.LogClanCreated();
        CloseWindow();
    }

    /// <summary>
    /// Called when editing of the name field ends. A non-empty name clears the text directly rather
    /// than changing the localized term.
    /// </summary>
    private void LocalNameValidation(string name)
    {
        if (name.Length == 0)
        {
            ErrorTextLocalized.Term = TermEmptyName.Term;
        }
        else
            ErrorText.text = string.Empty;
    }

    private void OnCloseButtonClicked()
    {
        CloseWindow();
    }

    #region BackGround

    /// <summary>
    /// Shows a 1-based position over the total; for example, index 0 with 12 items displays "1/12".
    /// </summary>
    private void ChangeBadgePickerText(ScrollingButtons button, int index)
    {

        if (button == null || button.displayedText == null) return;

        button.displayedText.text = (index + 1) + "/" + button.ItemsCount;
    }

    /// <summary>
    /// Reads every picker directly, so all five badge pickers and the type, faction and trophy
    /// pickers must be assigned. Called from Start and at the end of LoadClanData.
    /// </summary>
    private void SetText()
    {
        ChangeBadgePickerText(Button0, Button0.CurrentIndex);
        ChangeBadgePickerText(Button1, Button1.CurrentIndex);
        ChangeBadgePickerText(Button2, Button2.CurrentIndex);
        ChangeBadgePickerText(Button3, Button3.CurrentIndex);
        ChangeBadgePickerText(Button4, Button4.CurrentIndex);

        ChangeClanTypeText(ClanTypePicker.CurrentIndex);
        ChangeFaction(ClanFactionPicker.CurrentIndex);

       ChangeTrophiesRequirementText(TrophiesRequiredPicker.CurrentIndex);

    }

    /// <summary>
    /// Decodes the clan's FlagData into the badge, then copies the decoded indexes into the badge
    /// pickers. The type, crown and faction pickers are set from the clan before SetText refreshes
    /// all labels.
    /// </summary>
    private void LoadClanData()
    {
        if (TextFixedName)
            TextFixedName.text = clan.ClanName;
        if (Badge)
            Badge.SetupFlagFromHash(clan.FlagData);
        if (Button0)
            Button0.CurrentIndex = Badge.UsedIndexes[0];
        if (Button1)
            Button1.CurrentIndex = Badge.UsedIndexes[1];
        if (Button2)
            Button2.CurrentIndex = Badge.UsedIndexes[2];
        if (Button3)
            Button3.CurrentIndex = Badge.UsedIndexes[3];
        if (Button4)
            Button4.CurrentIndex = Badge.UsedIndexes[4];

        if (ClanTypePicker)
        {
            if (clan.IsPrivate)
            {
                ClanTypePicker.CurrentIndex = 0;
            }
            else
            {
                ClanTypePicker.CurrentIndex = 1;
            }

        }
        if (TrophiesRequiredPicker)
        {
            // Integer division drops any remainder, so limits that are not multiples of the step
            // round down.
            TrophiesRequiredPicker.CurrentIndex = clan.CrownLimit / TrophiesStep;
        }

        if(ClanFactionPicker)
        {
            // The stored faction value is used directly as the picker index, matching how
            // ChangeFaction looks up race data.
            ClanFactionPicker.CurrentIndex = clan.Faction;
        }

        SetText();
    }
    #endregion
}
