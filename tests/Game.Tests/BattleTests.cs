using System;
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.UI;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Host;
using PlayFab;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>
    /// The level scene as the battle reads it: the host's match (teams, HUD, cast effects,
    /// prototype flags), the card presets with the given cards and their pool, the window manager
    /// with the after-match window, a logged-in player and the server's answers.
    /// </summary>
    internal sealed class BattleScene
    {
        /// <summary>
        /// The match built by Build; the tests use player1 as the player's team and player2 as the
        /// opponent's.
        /// </summary>
        public MatchManager Match;
        public ToggleButton Autoplay;
        /// <summary>
        /// Arguments of each TmpMatchResult call, in call order; the tests expect exactly one per
        /// finished match.
        /// </summary>
        public readonly List<JsonObject> Reports = new List<JsonObject>();

        /// <summary>
        /// Sets only the id, a None class tag, health, damage and one attack; a special ability is
        /// attached only for an action other than None, with data as its JSON parameters, where C
        /// holds the cooldown, as the cooldown test shows.
        /// </summary>
        public static CardDefinition Card(CardID id, int health, int damage, SpecialAbilityAction action = SpecialAbilityAction.None, string data = null)
        {
            var definition = ScriptableObject.CreateInstance<CardDefinition>();
            definition.ID = id;
            definition.ClassTag = PlayerClassTag.None;
            definition.Health = health;
            definition.Damage = damage;
            definition.NumOfAttack = 1;
            if (action != SpecialAbilityAction.None)
            {
                definition.SetSpecialAbility(new[] { new SpecialAbilityInfo { Action = action, Data = data } });
            }
            return definition;
        }

        public static BattleScene Build(CardDefinition[] cards, CardID[] playerTeam, CardID[] opponentTeam)
        {
            // A player at the title data's top level, where every team slot is open; the scene's
            // cards come after the login (the title data's, without avatars here, are dropped).
            var scene = new BattleScene();
            var presets = Scenes.MakeCardPresets(new CardID[0], new CardDefinition[0]);
            EngineTest.LogIn(id => PlayFabServer.SetStatistic(id, "XP", 99999));
            presets.SetNewCardsDefinitions(cards);
            // Stands in for the server's match-result script: it stores the arguments and answers
            // with fixed points, echoing Won. C# prints a bool as True or False, so the value is
            // lowered to form a JSON literal.
            PlayFabServer.RegisterCloudScript("TmpMatchResult", args =>
            {
                scene.Reports.Add(args);
                return PlayFabSimpleJson.DeserializeObject("{\"Won\":" + args["Won"].ToString().ToLower() +
                    ",\"MPPoints\":30,\"OrigOwnPts\":20,\"OrigOppPts\":20,\"DiffPts\":10,\"WinnerP\":30,\"LoserP\":10}");
            });
            // The opponent lookup always answers with the same opponent and an empty team.
            PlayFabServer.RegisterCloudScript("GetOpponentTeam", args => PlayFabSimpleJson.DeserializeObject(
                "{\"opponentId\":\"NEXT\",\"opponentName\":\"Next\",\"opponentMPPoints\":40,\"opponentCountry\":\"CZ\",\"opponentXP\":100,\"team\":[]}"));

            // The sound model, the window manager and the probe on the after-match window exist
            // before the match is made; the tests later look that window up with OpenedWith.
            new GameObject("Sound").AddComponent<SoundModel>();
            Scenes.MakeWindows(EngineTest.Make<Assets.Scripts.Core.Game>("Game"));
            EngineTest.ProbeWindow(WindowID.AfterLevel);
            var match = Scenes.MakeMatch(null);
            scene.Autoplay = match.AIToggleButton;
            // One frame lets the new objects start before the teams are applied.
            StandIn.RunFrame();

            // Both teams are built at level 1 from the given ids, in slot order. The opponent's
            // cards also go into CurrentOpponent, whose 40 crowns the first test finds on the
            // opponent's crown label.
            var player = Array.ConvertAll(playerTeam, id => new LevelCardSetup { CardID = id, Level = 1 });
            var opponent = Array.ConvertAll(opponentTeam, id => new LevelCardSetup { CardID = id, Level = 1 });
            MultiplayerData.CurrentOpponent = new OpponentData { PlayfabID = "OPP", Name = "Rival", Crowns = 40, Type = OpponentType.Player, Cards = new List<LevelCardSetup>(opponent) };
            match.ApplySettings(new MultiplayerLevelSettings { PlayerTeam = player, OpponentTeam = opponent });
            scene.Match = match;
            return scene;
        }

        public static MatchCardController At(LevelTeamController team, int slot)
        {
            // Returns null for an empty slot, which the tests assert after a death or a swap.
            return team.GetActiveCardController(slot);
        }

        /// <summary>One card's turn against the enemy team, played to its end.</summary>
        public static void PlayTurn(MatchCardController card, LevelTeamController enemy)
        {
            // The turn is started against the enemy team and run for at most 300 frames; the
            // assert fails if the card is still in its turn after that.
            card.StartTurn(enemy);
            Assert.True(RunUntil(() => !card.RunningTurn, 300));
        }

        /// <summary>
        /// Plays the animation clips' part for one frame: a card whose attack was triggered hits and
        /// ends its attack, and each flying cast lands.
        /// </summary>
        private static void PlayClips()
        {
            // Nothing plays clips here, so their events are raised by hand. A card whose Attack
            // trigger is set has the trigger reset first, so the same attack is not handled again
            // next frame, and then gets its hit and the end of its attack, in that order. Each
            // CastEffect under the BattleDeck object has EndAnim called by name, which lands it.
            foreach (var card in Object.FindObjectsOfType<MatchCardController>())
            {
                if (card.cardAnim != null && card.cardAnim.GetBool("Attack"))
                {
                    card.cardAnim.ResetTrigger("Attack");
                    card.AttackAnimation();
                    card.EndAttack();
                }
            }
            foreach (var cast in GameObject.Find("BattleDeck").GetComponentsInChildren<CastEffect>())
            {
                EngineTest.Call(cast, "EndAnim");
            }
        }

        /// <summary>Runs frames, with the clips, until the condition holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            // The condition is checked before each frame, so it can succeed without advancing.
            // After maxFrames frames it is checked once more and that result is returned; with
            // maxFrames 0 only the single final check runs.
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                PlayClips();
                StandIn.RunFrame();
            }
            return condition();
        }
    }

    public class BattleTests : EngineTest
    {
        [Fact]
        public void TwoSmallTeamsPlayedByTheAIOnBothSidesEndWithTheResultHandedOn()
        {
            // A fixed seed for UnityEngine.Random, so the random draws in the match repeat between
            // runs.
            Random.InitState(7);
            var troll = BattleScene.Card(CardID.Troll_0, 30, 6);
            var shaman = BattleScene.Card(CardID.Shaman_0, 20, 4, SpecialAbilityAction.Heal, "{\"V\":[5],\"C\":[1]}");
            // Both cards are Orcs, and each names the other as a 2-damage teammate.
            troll.ClassTag = shaman.ClassTag = PlayerClassTag.Orcs;
            troll.Teammate = new TeammateInfo(CardID.Shaman_0, 2, StatsType.Damage);
            shaman.Teammate = new TeammateInfo(CardID.Troll_0, 2, StatsType.Damage);
            var cards = new[]
            {
                troll, shaman,
                BattleScene.Card(CardID.Berserker_0, 25, 5, SpecialAbilityAction.Poison, "{\"V\":[3],\"C\":[2]}"),
                BattleScene.Card(CardID.WolfRider_0, 15, 5),
            };
            var scene = BattleScene.Build(cards, new[] { CardID.Troll_0, CardID.Shaman_0 }, new[] { CardID.Berserker_0, CardID.WolfRider_0 });
            var match = scene.Match;
            int prepares = 0, turns = 0;
            match.OnStartPrepareState.AddListener(() => prepares++);
            match.OnTurnStart.AddListener(() => turns++);

            // The crown labels show the opponent's 40 from CurrentOpponent and the player's crowns
            // from PlayfabManager.
            Assert.Equal("40", match.CrownsOpponent.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(Singleton<PlayfabManager>.Instance.Crowns.ToString(), match.CrownsPlayer.GetComponent<TextMeshProUGUI>().text);

            // The intro deal ends on both teams; the race bonus and the resort then start the game.
            match.player1.DealedAllCards();
            match.player2.DealedAllCards();
            // The game has up to 600 frames to start after both teams finish the deal.
            Assert.True(BattleScene.RunUntil(() => match.RunningGame, 600));
            // Both attacks are two above the definitions' damage: 6 becomes 8 for the troll and 4
            // becomes 6 for the shaman.
            Assert.Equal(8, BattleScene.At(match.player1, 0).MatchCard.Attack);
            Assert.Equal(6, BattleScene.At(match.player1, 1).MatchCard.Attack);
            // The autoplay tap lets the AI play the player's side; the game then has up to the
            // default 3000 frames to stop, and 300 more for the after-match window to open.
            scene.Autoplay.Button.onClick.Invoke();
            Assert.True(BattleScene.RunUntil(() => !match.RunningGame));
            Assert.True(BattleScene.RunUntil(() => OpenedWith(WindowID.AfterLevel) != null, 300));

            // More than one turn was played, and every turn had a prepare state before it, so the
            // two counters match.
            Assert.True(turns > 1);
            Assert.Equal(turns, prepares);
            Assert.Equal(MatchManager.Result.Victory, match.BattleResult);
            Assert.Same(match, OpenedWith(WindowID.AfterLevel));
            // One report: a win with both opponent cards lost, the player's lost count equal to
            // the team's own count, and a won multiplayer match counted in the stats.
            var report = Assert.Single(scene.Reports);
            Assert.True((bool)report["Won"]);
            Assert.Equal(2L, Convert.ToInt64(report["OpponentLostCards"]));
            Assert.Equal((long)match.player1.NumLostCards(), Convert.ToInt64(report["PlayerLostCards"]));
            Assert.Equal(1, GlobalData.StatsData.MatchesWonMultiplayer);
            Assert.Equal(2, GlobalData.StatsData.ChestSkulls);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AnAttackLosesArmorIsCappedByShieldAndACardDiesAtZero()
        {
            // The opponent fields an armor-3 card, a shield-4 card and a 6-health golem against
            // three 10-damage player cards, each of which takes one turn.
            var armored = BattleScene.Card(CardID.Berserker_0, 30, 1);
            armored.Armor = 3;
            var shielded = BattleScene.Card(CardID.WolfRider_0, 30, 1);
            shielded.Shield = 4;
            var cards = new[]
            {
                BattleScene.Card(CardID.Troll_0, 50, 10), BattleScene.Card(CardID.Shaman_0, 50, 10), BattleScene.Card(CardID.Priest_0, 50, 10),
                armored, shielded, BattleScene.Card(CardID.MechGolem_3, 6, 1),
            };
            var scene = BattleScene.Build(cards, new[] { CardID.Troll_0, CardID.Shaman_0, CardID.Priest_0 }, new[] { CardID.Berserker_0, CardID.WolfRider_0, CardID.MechGolem_3 });
            var player = scene.Match.player1;
            var opponent = scene.Match.player2;

            for (var i = 0; i < 3; i++)
            {
                BattleScene.PlayTurn(BattleScene.At(player, i), opponent);
            }
            // Half a second of extra frames runs before the health and damage labels are read.
            StandIn.RunFor(0.5f);

            // The expected values match one 10-damage hit on each card: 30 - (10 - 3) = 23 on the
            // armored card and its label, 30 - 4 = 26 on the shielded card with 4 shown as the
            // damage, and the 6-health golem gone from slot 2 as the one lost card.
            Assert.Equal(23, BattleScene.At(opponent, 0).MatchCard.Health);
            Assert.Equal("23", BattleScene.At(opponent, 0).View.GetHealthElem().Text.text);
            Assert.Equal(26, BattleScene.At(opponent, 1).MatchCard.Health);
            Assert.Equal("4", BattleScene.At(opponent, 1).View.GetComponentInChildren<CardEffectDisplay>().Damage.Damage.text);
            Assert.Null(BattleScene.At(opponent, 2));
            Assert.Equal(1, opponent.NumLostCards());
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AStealthHunterBuffMakesTheCardAStealthHunterAndNotATauntIgnorer()
        {
            var cards = new[] { BattleScene.Card(CardID.Troll_0, 30, 1), BattleScene.Card(CardID.WolfRider_0, 30, 1) };
            var scene = BattleScene.Build(cards, new[] { CardID.Troll_0 }, new[] { CardID.WolfRider_0 });
            var troll = BattleScene.At(scene.Match.player1, 0);

            // Adding StealthHunter stats must set StealthHunter without also setting IgnoreTaunt.
            troll.AddStats(StatsType.StealthHunter, 1, false);
            Assert.True(troll.MatchCard.StealthHunter);
            Assert.False(troll.MatchCard.IgnoreTaunt);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AbilitiesHealPoisonOverTurnsStunForOneTurnAndShootThroughShields()
        {
            var shielded = BattleScene.Card(CardID.WolfRider_0, 40, 2);
            shielded.Shield = 1;
            var cards = new[]
            {
                BattleScene.Card(CardID.Troll_0, 30, 1, SpecialAbilityAction.Poison, "{\"V\":[3],\"C\":[0]}"),
                BattleScene.Card(CardID.Shaman_0, 30, 1, SpecialAbilityAction.Heal, "{\"V\":[5],\"C\":[0]}"),
                BattleScene.Card(CardID.Priest_0, 30, 1, SpecialAbilityAction.Stun, "{\"V\":[1],\"C\":[0]}"),
                BattleScene.Card(CardID.MechGolem_3, 30, 1, SpecialAbilityAction.Shoot, "{\"V\":[4],\"C\":[0]}"),
                shielded,
            };
            var scene = BattleScene.Build(cards, new[] { CardID.Troll_0, CardID.Shaman_0, CardID.Priest_0, CardID.MechGolem_3 }, new[] { CardID.WolfRider_0 });
            var player = scene.Match.player1;
            var opponent = scene.Match.player2;
            var troll = BattleScene.At(player, 0);
            var enemy = BattleScene.At(opponent, 0);

            // The troll's 1-damage hit, no more than the shield of 1, takes the 40-health enemy to
            // 39 and leaves 3 poison on it.
            BattleScene.PlayTurn(troll, opponent);
            Assert.Equal(3, enemy.MatchCard.Poison);
            Assert.Equal(39, enemy.MatchCard.Health);
            // On the enemy's own turn the poison takes it from 39 to 36, and its 2-damage hit
            // takes the troll from 30 to 28.
            BattleScene.PlayTurn(enemy, player);
            Assert.Equal(36, enemy.MatchCard.Health);
            Assert.Equal(28, troll.MatchCard.Health);

            // The heal of 5 would bring the troll's 28 past its 30 health, so it stops at 30.
            BattleScene.PlayTurn(BattleScene.At(player, 1), opponent);
            Assert.Equal(30, troll.MatchCard.Health);

            BattleScene.PlayTurn(BattleScene.At(player, 2), opponent);
            // The shaman's and the priest's 1-damage hits take the enemy from 36 to 34, and the
            // priest leaves a stun of 1. On the stunned turn the poison takes the enemy to 31, the
            // stun falls to 0 and the troll is not hit; on the next turn the poison gives 28 and
            // the troll drops to 28.
            Assert.Equal(1, enemy.MatchCard.Stun);
            BattleScene.PlayTurn(enemy, player);
            Assert.Equal(31, enemy.MatchCard.Health);
            Assert.Equal(0, enemy.MatchCard.Stun);
            Assert.Equal(30, troll.MatchCard.Health);
            BattleScene.PlayTurn(enemy, player);
            Assert.Equal(28, enemy.MatchCard.Health);
            Assert.Equal(28, troll.MatchCard.Health);

            // The golem's shot of 4 plus its 1-damage hit gives 28 - 5 = 23, so the shield of 1
            // did not cap the shot.
            BattleScene.PlayTurn(BattleScene.At(player, 3), opponent);
            Assert.Equal(23, enemy.MatchCard.Health);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AnActiveAbilityWhoseDataHasNoValuesDescribesItsCooldown()
        {
            // Data with a C entry but no V entry: the parameter text shows 0 for the missing value
            // and 3 as the cooldown.
            var info = new SpecialAbilityInfo { Action = SpecialAbilityAction.Antidote, Data = "{\"C\":[3]}" };
            var text = new SpecialAbility(BattleScene.Card(CardID.Priest_0, 30, 1), 1, info).GetParamsAction(1, true);
            Assert.Equal("0", text.Param1);
            Assert.Equal("3", text.Cooldown);
        }

        [Fact]
        public void ASwapSpendsTheCardsSwitchesAndMovesIntoAnEmptySlot()
        {
            var cards = new[] { BattleScene.Card(CardID.Troll_0, 30, 6), BattleScene.Card(CardID.Shaman_0, 30, 6), BattleScene.Card(CardID.Priest_0, 30, 6), BattleScene.Card(CardID.Berserker_0, 30, 6) };
            var scene = BattleScene.Build(cards, new[] { CardID.Troll_0, CardID.Shaman_0, CardID.Priest_0 }, new[] { CardID.Berserker_0 });
            var player = scene.Match.player1;
            var troll = BattleScene.At(player, 0).MatchCard;
            var shaman = BattleScene.At(player, 1).MatchCard;
            var priest = BattleScene.At(player, 2).MatchCard;

            // The player asks for a swap, then swaps through the switch controls (each slide
            // takes a moment): a pair whose cards have spent their switches has no button left.
            var swaps = scene.Match.GetComponentInChildren<SwitchControlls>();
            Assert.True(ChestShopScene.Tap(swaps.AskSwitch));
            Assert.True(ChestShopScene.Tap(swaps.Switch12));
            StandIn.RunFor(0.5f);
            Assert.False(ChestShopScene.Tap(swaps.Switch12));
            Assert.True(ChestShopScene.Tap(swaps.Switch34));
            StandIn.RunFor(0.5f);

            // The troll and the shaman traded slots 0 and 1, and the priest moved from slot 2 into
            // the empty slot 3, leaving slot 2 empty. The troll and the priest have no switches
            // left, and slot 3's controller is now the priest's.
            Assert.Same(shaman, BattleScene.At(player, 0).MatchCard);
            Assert.Same(troll, BattleScene.At(player, 1).MatchCard);
            Assert.Null(BattleScene.At(player, 2));
            Assert.Same(priest, BattleScene.At(player, 3).MatchCard);
            Assert.Equal(0, troll.SwitchLeft);
            Assert.Equal(0, priest.SwitchLeft);
            Assert.Same(BattleScene.At(player, 3), priest.Controller);
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>A battle whose player fields four cards and holds WolfRider_0 on the stack.</summary>
        private static BattleScene StackBattle()
        {
            // Ten-health, 3-damage cards: five for the player, one Berserker for the opponent.
            var cards = new[]
            {
                BattleScene.Card(CardID.Troll_0, 10, 3), BattleScene.Card(CardID.Shaman_0, 10, 3), BattleScene.Card(CardID.Priest_0, 10, 3),
                BattleScene.Card(CardID.MechGolem_3, 10, 3), BattleScene.Card(CardID.WolfRider_0, 10, 3), BattleScene.Card(CardID.Berserker_0, 10, 3),
            };
            return BattleScene.Build(cards, new[] { CardID.Troll_0, CardID.Shaman_0, CardID.Priest_0, CardID.MechGolem_3, CardID.WolfRider_0 }, new[] { CardID.Berserker_0 });
        }

        [Fact]
        public void TheAIRefillsADeadCardsSlotFromTheStack()
        {
            var scene = StackBattle();
            var player = scene.Match.player1;

            // A 10-damage hit kills the 10-health shaman in slot 1, leaving three active cards.
            // The AI then has two frames to move WolfRider_0 from the stack into slot 1, aim it at
            // the opponent's only card and mark the team ready.
            BattleScene.At(player, 1).TakeDamage(10, null, true);
            Assert.Equal(3, player.NumActiveCards());
            player.ActivateAI(true);
            StandIn.RunFrames(2);

            Assert.Equal(0, player.NumStackCards());
            var moved = BattleScene.At(player, 1);
            Assert.Equal(CardID.WolfRider_0, moved.LinkedCardID);
            Assert.Same(BattleScene.At(scene.Match.player2, 0).MatchCard, moved.MatchCard.SelectedTargetCard);
            Assert.True(player.ReadyForNextTurn);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void SurrenderEndsTheMatchLost()
        {
            var cards = new[] { BattleScene.Card(CardID.Troll_0, 30, 6), BattleScene.Card(CardID.Berserker_0, 30, 6) };
            var scene = BattleScene.Build(cards, new[] { CardID.Troll_0 }, new[] { CardID.Berserker_0 });
            var match = scene.Match;
            // The match is started directly and run for 10 frames. Surrender stops it at once, and
            // the test then waits for the after-match window, a defeat result, one report with Won
            // false and a lost multiplayer match in the stats.
            match.StartGame();
            StandIn.RunFrames(10);

            match.Surrender();
            Assert.False(match.RunningGame);
            Assert.True(BattleScene.RunUntil(() => OpenedWith(WindowID.AfterLevel) != null, 300));

            Assert.Equal(MatchManager.Result.Defeat, match.BattleResult);
            Assert.Same(match, OpenedWith(WindowID.AfterLevel));
            Assert.False((bool)Assert.Single(scene.Reports)["Won"]);
            Assert.Equal(1, GlobalData.StatsData.MatchesLostMultiplayer);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void DraggingAStackCardAfterThePlayerEndedTheTurnLeavesItOnTheStack()
        {
            var scene = StackBattle();
            var player = scene.Match.player1;
            // The NextTurn tap marks the player ready. The first drag handler found is used as the
            // stack card, and a drag begun and ended on it afterwards must leave one card on the
            // stack.
            scene.Match.NextTurn.onClick.Invoke();
            Assert.True(player.ReadyForNextTurn);

            var stackCard = Object.FindObjectOfType<ADragCardHandler>();
            var pointer = new UnityEngine.EventSystems.PointerEventData();
            stackCard.OnBeginDrag(pointer);
            stackCard.OnEndDrag(pointer);

            Assert.Equal(1, player.NumStackCards());
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
