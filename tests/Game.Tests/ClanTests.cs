/*
 * Tests the clan windows against the server functions that ClanServer registers. ClanServer keeps
 * each clan as a group named Clan_ plus its name, with a Settings object on the group. It keeps a
 * card request as the requester's CardsDonation object, an entry keyed by clan id with Donated and
 * Claimed counts. Donate takes cards from the donor's stack, raises Donated and pays 10 coins per
 * card; ClaimDonate grants the Donated minus Claimed difference and then sets Claimed to Donated.
 * Each test starts with LogIn, which registers these functions and the game windows, then opens
 * windows, taps their buttons and runs frames before checking client and server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Clan;
using DorlaVia.I2Utils;
using Host;
using I2.Loc;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.EntityModels;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The server's clan functions as far as these tests need them, on the stand-in's groups and
    /// entity objects: a clan is a group "Clan_&lt;name&gt;" with a "Settings" object, a card
    /// request is the requester's "CardsDonation" object keyed by clan id.
    /// </summary>
    internal static class ClanServer
    {
        /// <summary>
        /// Charged by CreateClan only after the group is made. The creation test expects both the
        /// client and the server coins to drop by it.
        /// </summary>
        public const int Fee = 1000;

        public static void Register()
        {
            // The caller becomes the clan's owner and pays the fee. A taken name returns NameTaken
            // with no charge; success returns the settings object as text.
            PlayFabServer.RegisterCloudScript("CreateClan", args =>
            {
                var clanID = MakeClan((string)args["ClanName"], PlayFabServer.CurrentPlayFabId, Convert.ToInt32(args["FlagHash"]));
                if (clanID == null)
                {
                    return new { FailID = ClanPlayFab.ClanCreationError.NameTaken };
                }
                PlayFabServer.AddCurrency(PlayFabServer.CurrentPlayFabId, "CN", -Fee);
                return new { ClanSettings = Settings(clanID).ToString() };
            });
            // Wraps the clan's Settings object at Objects.Settings.DataObject of the reply.
            PlayFabServer.RegisterCloudScript("GetClansData", args => new { Objects = new { Settings = new { DataObject = Settings((string)args["ClanID"]) } } });
            // Error code 0 when the group accepts the application, 102 when it does not.
            PlayFabServer.RegisterCloudScript("AcceptMemberRequest", args =>
                new { errorcode = PlayFabServer.AcceptGroupApplication((string)((JsonObject)args["GroupKey"])["Id"], (string)args["MemberPlayfabID"]) ? 0 : 102 });
            // A player without a CardsDonation object gets an empty one, with their id and display
            // name as the profile.
            PlayFabServer.RegisterCloudScript("GetDonationAndInfo", args =>
            {
                var playFabID = (string)args["PlayfabID"];
                return new
                {
                    Donation = PlayFabServer.GetObject(PlayFabServer.TitleEntityKey(playFabID), "CardsDonation") ?? new JsonObject(),
                    PlayerProfile = new { PlayerId = playFabID, DisplayName = PlayFabServer.GetDisplayName(playFabID) }
                };
            });
            // Target carries the requester's entity id, which Member turns into a player id.
            // Example: a donor with a four-use Troll_0 stack who donates 1 keeps three uses, the
            // request's Donated goes from 0 to 1, and the donor gets 10 coins. First requires the
            // donor to hold a stack of the requested card.
            PlayFabServer.RegisterCloudScript("Donate", args =>
            {
                var clanID = (string)args["ClanID"];
                var requester = Member(clanID, (string)((JsonObject)args["Target"])["Id"]);
                var count = Convert.ToInt32(args["Card"]);
                var donation = Request(requester, clanID);
                var donor = PlayFabServer.CurrentPlayFabId;
                var stack = PlayFabServer.GetInventory(donor).First(i => i.ItemId == (string)donation["CardID"]);
                PlayFabServer.SetItemUses(donor, stack.ItemInstanceId, stack.RemainingUses.Value - count);
                donation["Donated"] = Convert.ToInt32(donation["Donated"]) + count;
                SetRequest(requester, clanID, donation);
                PlayFabServer.AddCurrency(donor, "CN", 10 * count);
                return new { errorcode = 0, donate = donation, reward = new { VC = "CN", Value = 10 * count }, data = new { NumDonated = count, NewPeriodDonated = count } };
            });
            // Grants one copy per donated card not yet claimed, then marks them all claimed.
            // Example: Donated 1 and Claimed 0 grant one copy and set Claimed to 1, so a second
            // claim grants none. Expired is always false.
            PlayFabServer.RegisterCloudScript("ClaimDonate", args =>
            {
                var clanID = (string)args["ClanID"];
                var requester = PlayFabServer.CurrentPlayFabId;
                var donation = Request(requester, clanID);
                var claimed = Convert.ToInt32(donation["Donated"]) - Convert.ToInt32(donation["Claimed"]);
                for (var i = 0; i < claimed; i++)
                {
                    PlayFabServer.GrantItem(requester, (string)donation["CardID"]);
                }
                donation["Claimed"] = donation["Donated"];
                SetRequest(requester, clanID, donation);
                return new { ClaimedCard = new { ID = donation["CardID"], Num = claimed }, Expired = false };
            });
        }

        /// <summary>Makes the clan's group with its settings; null when the name is taken.</summary>
        public static string MakeClan(string name, string owner, int flag = 0)
        {
            // CreateGroup gives null for a taken name, and then no Settings object is written. A
            // new clan starts with 20 member places, Private false, no crown limit and the given
            // flag.
            var clanID = PlayFabServer.CreateGroup("Clan_" + name, owner);
            if (clanID != null)
            {
                PlayFabServer.SetObject(PlayFabServer.GroupKey(clanID), "Settings", new
                {
                    ClanID = clanID, ClanName = name, Owner = owner, ClanMaxMembers = 20, ClanFlag = flag,
                    Private = false, CrownLimit = 0, Crowns = 0, Faction = 0, ClanLevel = 0
                });
            }
            return clanID;
        }

        public static JsonObject Settings(string clanID)
        {
            return (JsonObject)PlayFabServer.GetObject(PlayFabServer.GroupKey(clanID), "Settings");
        }

        /// <summary>
        /// Reads this clan's entry of the player's CardsDonation object; the object must already
        /// exist.
        /// </summary>
        public static JsonObject Request(string playFabID, string clanID)
        {
            return (JsonObject)((JsonObject)PlayFabServer.GetObject(PlayFabServer.TitleEntityKey(playFabID), "CardsDonation"))[clanID];
        }

        /// <summary>
        /// Writes a CardsDonation object holding only this clan's entry. That is enough here, since
        /// each test player has a request in one clan at most.
        /// </summary>
        public static void SetRequest(string playFabID, string clanID, object donation)
        {
            PlayFabServer.SetObject(PlayFabServer.TitleEntityKey(playFabID), "CardsDonation", new JsonObject { { clanID, donation } });
        }

        /// <summary>The member of a clan whose title entity is the given one.</summary>
        private static string Member(string clanID, string entityID)
        {
            // Flattens the members of every role, picks the one with this entity id and returns
            // its master player account id; First requires such a member.
            return PlayFabServer.ListGroupMembers(clanID).Members.SelectMany(r => r.Members)
                .Where(m => m.Key.Id == entityID).Select(m => m.Lineage["master_player_account"].Id).First();
        }

        /// <summary>Gives a player copies of a card (a stack of count + 1 uses), as the server holds them.</summary>
        public static void GiveCards(string playFabID, string cardID, int count)
        {
            // Takes the first granted stack and sets its uses to count + 1. Example: GiveCards
            // with 3 makes four uses; after one is donated the stack has three and the client
            // shows 2 copies, as the donation test checks.
            var stack = PlayFabServer.GrantItem(playFabID, cardID)[0];
            PlayFabServer.SetItemUses(playFabID, stack.ItemInstanceId, count + 1);
        }
    }

    public class ClanTests : EngineTest
    {
        /// <summary>
        /// The server functions and game windows are registered right after login, before any clan
        /// window opens.
        /// </summary>
        private static PlayfabManager LogIn()
        {
            var manager = SocialScene.LogIn();
            ClanServer.Register();
            GameWindows();
            return manager;
        }

        /// <summary>Loads the player's clan again, as the clan screen does, with its members.</summary>
        private static void ReloadClan()
        {
            // The six frames give the reload's server calls time to finish before the test reads
            // the clan.
            ClanPlayFab.Instance.ReloadClanData();
            StandIn.RunFrames(6);
        }

        private static CreateClanController OpenCreateClan()
        {
            // The badge's data gets arrays of ten entries each. TermEmptyName supplies the term
            // that the no-name test expects.
            Window<CreateClanController>(WindowID.CreateClan, w =>
            {
                w.ClanName = Scenes.Child<TMP_InputField>(w);
                w.Badge = Scenes.Child<BadgeShow>(w);
                w.Badge.data = ScriptableObject.CreateInstance<ClanFlagData>();
                w.Badge.data.Colors = new Color[10];
                w.Badge.data.Patterns = new Sprite[10];
                w.Badge.data.Symbols = new Sprite[10];
                w.Button0 = Scenes.Child<ScrollingButtons>(w);
                w.Button1 = Scenes.Child<ScrollingButtons>(w);
                w.Button2 = Scenes.Child<ScrollingButtons>(w);
                w.Button3 = Scenes.Child<ScrollingButtons>(w);
                w.Button4 = Scenes.Child<ScrollingButtons>(w);
                w.ClanTypePicker = Scenes.Child<ScrollingButtons>(w);
                w.ClanFactionPicker = Scenes.Child<ScrollingButtons>(w);
                w.TrophiesRequiredPicker = Scenes.Child<ScrollingButtons>(w);
                w.TrophiesRequiredPicker.displayedText = Scenes.Child<TextMeshProUGUI>(w);
                w.ErrorText = Scenes.Child<TextMeshProUGUI>(w);
                w.ErrorTextLocalized = Scenes.Child<Localize>(w);
                w.TermEmptyName = new I2TermSelector { Term = "Error/EmptyName" };
                w.CreateButton = Scenes.Child<Button>(w);
            });
            var window = WindowManager.Instance.OpenWindowOnRoot(WindowID.CreateClan);
            StandIn.RunFrames(2);
            return (CreateClanController)window.WindowController;
        }

        [Fact]
        public void CreatedClanPaysItsFeeAndReadsBackFromTheServer()
        {
            var manager = LogIn();
            var coins = Currency.Instance.Coins;
            var window = OpenCreateClan();
            window.ClanName.text = "Lions";
            // The flag these choices produce is checked later, after the reload, as the clan's
            // FlagData.
            window.Badge.SetupFlag(3, 1, 2, 0, 4);
            window.CreateButton.onClick.Invoke();
            StandIn.RunFrames(4);

            // The fee is taken on both sides, the window closes and the player belongs to exactly
            // one group.
            Assert.Equal(coins - ClanServer.Fee, Currency.Instance.Coins);
            Assert.Null(WindowManager.Instance.GetOpenedWindow(WindowID.CreateClan));
            var clanID = Assert.Single(PlayFabServer.GetPlayerGroups(manager.PlayfabId));
            Assert.Equal(coins - ClanServer.Fee, PlayFabServer.GetCurrency(manager.PlayfabId, "CN"));

            // Clearing the cached clan makes the checks below read what the reload fetched from
            // the server.
            ClanPlayFab.Instance.Clan = null;
            ReloadClan();
            var clan = ClanPlayFab.Instance.Clan;
            Assert.Equal(clanID, clan.ClanID);
            Assert.Equal("Lions", clan.ClanName);
            Assert.Equal(manager.PlayfabId, clan.Owner);
            Assert.Equal(400020103, clan.FlagData);
            Assert.Equal(new[] { manager.PlayfabId }, clan.Members);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ClanIsNotAskedForWithoutTheFeeOrAName()
        {
            var manager = LogIn();
            var window = OpenCreateClan();
            // With no name, the tap sets the empty-name error term.
            window.CreateButton.onClick.Invoke();
            Assert.Equal("Error/EmptyName", window.ErrorTextLocalized.Term);
            // One coin short of the fee: no group is made, the coins stay the same and the window
            // stays open.
            Currency.Instance.SetCurrency(CurrencyID.Coins, ClanServer.Fee - 1);
            window.ClanName.text = "Lions";
            window.CreateButton.onClick.Invoke();
            StandIn.RunFrames(4);

            Assert.Equal(ClanServer.Fee - 1, Currency.Instance.Coins);
            Assert.Empty(PlayFabServer.GetPlayerGroups(manager.PlayfabId));
            Assert.NotNull(WindowManager.Instance.GetOpenedWindow(WindowID.CreateClan));
        }

        [Fact]
        public void JoinListWithNoJoinableClansAsksTheServerOnceAndHidesTheLoadingPopup()
        {
            LogIn();
            var calls = 0;
            // Replies with an empty object and counts its calls.
            PlayFabServer.RegisterCloudScript("GetClansToJoin", args => { calls++; return new JsonObject(); });
            Window<ClanLeaderboardWindowController>(WindowID.ClanLeaderboard, w =>
            {
                w.ClansDisplayController = Scenes.Child<ClanLeaderboardDisplayController>(w);
                w.LoadingPopup = Part(w, "Loading");
            });
            var window = (ClanLeaderboardWindowController)WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanLeaderboard, "join").WindowController;
            StandIn.RunFrames(10);

            // Ten frames would have shown a second request had one been sent. Exactly one call and
            // a hidden loading popup are expected.
            Assert.Equal(1, calls);
            Assert.False(window.LoadingPopup.activeSelf);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void OwnerAcceptsAnApplicationAndTheApplicantJoins()
        {
            var manager = LogIn();
            var clanID = ClanServer.MakeClan("Lions", manager.PlayfabId);
            var applicant = PlayFabServer.CreatePlayer("Rookie");
            // The application stays pending until the owner accepts it, so the reload must show
            // exactly one.
            PlayFabServer.ApplyToGroup(clanID, applicant);
            ReloadClan();
            Assert.Single(ClanPlayFab.Instance.Clan.Applications);

            // Request rows come from this prefab, with Accept as the button the test taps.
            var entry = Scenes.Prefab<ClanMemberRequestEntryDisplay>("Request");
            entry.Accept = Scenes.Child<Button>(entry);
            Window<MembershipRequestsWindowsContorller>(WindowID.ClanMemberRequest, w =>
            {
                w.Display = Scenes.Child<ClanMembersRequestDisplayController>(w);
                w.Display.RequestEntryPrefab = entry.gameObject;
            });
            var clanPanel = new GameObject("YourClan").AddComponent<YourClanController>();
            clanPanel.ButtonInviteRequests = Scenes.Child<Button>(clanPanel);
            // Switched off and on after the button is set, so the panel's enable handling runs
            // with the button in place.
            clanPanel.gameObject.SetActive(false);
            clanPanel.gameObject.SetActive(true);
            clanPanel.ButtonInviteRequests.onClick.Invoke();
            StandIn.RunFor(2f);

            var window = (MembershipRequestsWindowsContorller)WindowManager.Instance.GetOpenedWindow(WindowID.ClanMemberRequest).WindowController;
            // The row built for the one application.
            var row = window.Display.GetComponentInChildren<ClanMemberRequestEntryDisplay>();
            row.Accept.onClick.Invoke();
            StandIn.RunFrames(3);
            Assert.Contains(clanID, PlayFabServer.GetPlayerGroups(applicant));
            Assert.Empty(ClanPlayFab.Instance.Clan.Applications);

            // Members are checked only after the window closes and six frames pass; the list must
            // name the owner before the applicant.
            window.CloseWindow();
            StandIn.RunFrames(6);
            Assert.Equal(new[] { manager.PlayfabId, applicant }, ClanPlayFab.Instance.Clan.Members);
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>
        /// A clan of the player and another member who asks for 2 copies of Troll_0.
        /// </summary>
        private static string ClanWithRequest(PlayfabManager manager, out string requester)
        {
            // The requester owns the clan and the logged-in player joins as a member. The request
            // asks for 2 Troll_0, with none donated or claimed.
            requester = PlayFabServer.CreatePlayer("Asker");
            var clanID = ClanServer.MakeClan("Lions", requester);
            PlayFabServer.AddGroupMember(clanID, manager.PlayfabId);
            ClanServer.SetRequest(requester, clanID, new { UserID = requester, CardID = "Troll_0", Requested = 2, Donated = 0, Expire = int.MaxValue, Claimed = 0 });
            return clanID;
        }

        /// <summary>
        /// A member with three Troll_0 copies in a clan whose other member asks for two, and the
        /// card donations window as a loadable prefab.
        /// </summary>
        private static string DonationsWindow(out PlayfabManager manager, out string requester)
        {
            manager = LogIn();
            // Three copies make a four-use stack, and the resync loads them before the clan
            // reload.
            ClanServer.GiveCards(manager.PlayfabId, "Troll_0", 3);
            manager.ResyncData();
            var clanID = ClanWithRequest(manager, out requester);
            ReloadClan();

            var entry = Scenes.Prefab<ClanCardDonationEntryDisplay>("Donation");
            entry.Donate = Scenes.Child<Button>(entry);
            // Donation rows come from the entry prefab; the tests find the rows under ListParent.
            Window<ClanDonationsWindowController>(WindowID.ClanCardDonations, w =>
            {
                w.DonationEntryPrefab = entry.gameObject;
                w.ListParent = Scenes.Child<RectTransform>(w);
            });
            return clanID;
        }

        [Fact]
        public void MemberDonatesACardFromTheirCopies()
        {
            PlayfabManager manager;
            string requester;
            var clanID = DonationsWindow(out manager, out requester);
            var window = (ClanDonationsWindowController)WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanCardDonations).WindowController;
            // Five seconds of frames let the window load the request before the coins are read.
            StandIn.RunFor(5f);
            var coins = Currency.Instance.Coins;

            var row = Assert.Single(window.ListParent.GetComponentsInChildren<ClanCardDonationEntryDisplay>());
            row.Donate.onClick.Invoke();
            StandIn.RunFor(2f);

            // Three copies less the one donated leave 2 on the client, and the server stack drops
            // from four uses to three.
            Assert.Equal(2, Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned);
            Assert.Equal(coins + 10, Currency.Instance.Coins);
            Assert.Equal(1, Convert.ToInt32(ClanServer.Request(requester, clanID)["Donated"]));
            Assert.Equal(3, PlayFabServer.GetInventory(manager.PlayfabId).First(i => i.ItemId == "Troll_0").RemainingUses);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void MemberReopensTheDonationsWindowWhileItIsCachedAndDonates()
        {
            PlayfabManager manager;
            string requester;
            var clanID = DonationsWindow(out manager, out requester);
            // The last window definition is the donations window just added, now kept after
            // closing. Reopening must hand back the same controller, and its rows must still
            // donate once.
            WindowManager.Instance.WindowDefinitions.Last().PreloadSetting = WindowPreloadSetting.LoadAndStore;
            var window = (ClanDonationsWindowController)WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanCardDonations).WindowController;
            StandIn.RunFor(5f);
            window.CloseWindow();
            StandIn.RunFrames(2);
            Assert.Same(window, WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanCardDonations).WindowController);
            StandIn.RunFrames(2);

            var row = Assert.Single(window.ListParent.GetComponentsInChildren<ClanCardDonationEntryDisplay>());
            row.Donate.onClick.Invoke();
            StandIn.RunFor(2f);

            Assert.Equal(1, Convert.ToInt32(ClanServer.Request(requester, clanID)["Donated"]));
            Assert.Equal(2, Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void RequesterClaimsTheDonatedCards()
        {
            var manager = LogIn();
            // Here the logged-in player owns the clan and makes the request, and another player
            // with three copies gives.
            var donor = PlayFabServer.CreatePlayer("Giver");
            ClanServer.GiveCards(donor, "Troll_0", 3);
            var clanID = ClanServer.MakeClan("Lions", manager.PlayfabId);
            PlayFabServer.AddGroupMember(clanID, donor);
            ClanServer.SetRequest(manager.PlayfabId, clanID, new { UserID = manager.PlayfabId, CardID = "Troll_0", Requested = 2, Donated = 0, Expire = int.MaxValue, Claimed = 0 });
            // The other member donates from their device.
            PlayFabServer.LoginAs(donor);
            // The call runs as the donor with the requester's entity key as Target, so Donate
            // finds the requester through Member.
            PlayFabClientAPI.ExecuteCloudScript(new PlayFab.ClientModels.ExecuteCloudScriptRequest
            {
                FunctionName = "Donate",
                FunctionParameter = new { Target = manager.EntityKey, ClanID = clanID, Card = 1 }
            }, null, null);
            // Back as the requester, whose Troll_0 count is taken before any claim.
            PlayFabServer.LoginAs(manager.PlayfabId);
            var owned = Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned;
            // The request's policy as an older version left it, open to anyone.
            var donationObject = "pfrn:data--title_player_account!" + manager.EntityKey.Id + "/Profile/Objects/CardsDonation";
            PlayFabEntityAPI.SetProfilePolicy(new SetEntityProfilePolicyRequest { Entity = manager.EntityKey, Statements = new List<EntityPermissionStatement>
                { new EntityPermissionStatement { Action = "*", Effect = EffectType.Allow, Resource = donationObject, Principal = "*" } } }, null, null);

            Window<ClaimDonatedCardsWindowController>(WindowID.ClanClaimDonatedCards);
            // The clan screen gets its clan panel and its locked and join objects. The
            // UpdateVisual after the reload claims the donation and opens the claim window.
            var screen = new GameObject("ClanScreen").AddComponent<ClanScreenController>();
            screen.Clan = Scenes.Child<YourClanController>(screen);
            screen.Locked = new GameObject("Locked");
            screen.Join = new GameObject("Join");
            ReloadClan();
            screen.UpdateVisual();
            StandIn.RunFrames(3);

            // One card claimed: the requester gains one copy, Claimed becomes 1 and the donor's
            // stack keeps its three uses.
            Assert.Equal(owned + 1, Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned);
            Assert.NotNull(WindowManager.Instance.GetOpenedWindow(WindowID.ClanClaimDonatedCards));
            Assert.Equal(1, Convert.ToInt32(ClanServer.Request(manager.PlayfabId, clanID)["Claimed"]));
            Assert.Equal(3, PlayFabServer.GetInventory(donor).First(i => i.ItemId == "Troll_0").RemainingUses);
            // A second UpdateVisual claims nothing more, since Claimed now equals Donated.
            screen.UpdateVisual();
            StandIn.RunFrames(3);
            Assert.Equal(owned + 1, Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned);

            // The clan load leaves the request writable by the clan's members alone.
            List<EntityPermissionStatement> policy = null;
            // The callback fills policy during the frames that follow.
            PlayFabEntityAPI.GetProfile(new GetEntityProfileRequest { Entity = manager.EntityKey }, r => policy = r.Profile.Permissions, null);
            StandIn.RunFrames(2);
            // Exactly one statement must name the request object. Its principal must be membership
            // in this clan, and its action Write.
            var statement = Assert.Single(policy, p => p.Resource == donationObject);
            Assert.Equal(clanID, ((JsonObject)((JsonObject)statement.Principal)["MemberOf"])["MemberOf"]);
            Assert.Equal("Write", statement.Action);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ChatPostsToTheClansFileAndShowsTheMessages()
        {
            var manager = LogIn();
            // The name set here is stored with each message and shown in each row.
            manager.SetUserName("Lion");
            var clanID = ClanServer.MakeClan("Lions", manager.PlayfabId);
            ReloadClan();
            var entry = Scenes.Prefab<ClanChatEntryDisplay>("Message");
            entry.TextPlayerName = Scenes.Child<TextMeshProUGUI>(entry);
            entry.Text = Scenes.Child<TextMeshProUGUI>(entry);
            Window<ClanChatWindowController>(WindowID.ClanChat, w =>
            {
                w.EntryPrefab = entry.gameObject;
                w.ChatRoot = Scenes.Child<RectTransform>(w);
                w.ButtonSend = Scenes.Child<Button>(w);
                w.Input = Scenes.Child<TMP_InputField>(w);
            });
            var window = (ClanChatWindowController)WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanChat).WindowController;
            StandIn.RunFrames(3);

            // Each message is sent and given eight frames before the next one.
            foreach (var message in new[] { "Hi", "Again" })
            {
                window.Input.text = message;
                window.ButtonSend.onClick.Invoke();
                StandIn.RunFrames(8);
            }

            // The chat file holds name/:/text entries in send order; spaces are dropped before
            // comparing.
            Assert.Equal("[\"Lion/:/Hi\",\"Lion/:/Again\"]", PlayFabServer.GetFileText(PlayFabServer.GroupKey(clanID), "Chat").Replace(" ", ""));
            var rows = window.ChatRoot.GetComponentsInChildren<ClanChatEntryDisplay>();
            Assert.Equal(new[] { "Hi", "Again" }, rows.Select(r => r.Text.text));
            Assert.Equal("Lion", rows[0].TextPlayerName.text);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
