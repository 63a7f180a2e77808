/*
 * Runs a computer-controlled team's card-slot switching. The constructor finds the opponent as the
 * manager's other player and subscribes to the prepare-state and switch-state events. On each
 * prepare state, SwitchDecision checks whether a useful switch exists without moving anything,
 * opens the switch window and sets _wantSwitch. When a switch-state event arrives with start
 * false, Switch applies up to three swaps and marks the team ready.
 */
using DorlaVia;
using DorlaVia.EditorUtils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AI
{
  public class AdvanceCardAI : BaseCardsAI
  {
    /// <summary>
    /// Set by SwitchDecision and cleared by SwitchStateStart, so each decision leads to only one
    /// Switch run.
    /// </summary>
    private bool _wantSwitch;
    private Assets.Scripts.Screens.LevelScreen.LevelTeamController _opponnet;

    public AdvanceCardAI(Assets.Scripts.Screens.LevelScreen.LevelTeamController levelTeamController) : base(levelTeamController)
    {
      Team = levelTeamController;
      if (Team.Manager != null)
      {
        _opponnet = (Team.Manager.player1 == Team) ? Team.Manager.player2 : Team.Manager.player1;
        Team.Manager.OnStartPrepareState.AddListener(PreparetStateStart);
        Team.Manager.OnStartSwitchState.AddListener(SwitchStateStart);
      }
    }

    /// <summary>
    /// Unsubscribes the handlers that the constructor added.
    /// </summary>
    ~AdvanceCardAI()
    {
      if (Team.Manager != null)
      {
        Team.Manager.OnStartPrepareState.RemoveListener(PreparetStateStart);
        Team.Manager.OnStartSwitchState.RemoveListener(SwitchStateStart);
      }
    }

    void SwitchStateStart(bool start)
    {
      if (!start && _wantSwitch)
      {
        _wantSwitch = false;
        Team.StartCoroutine(Switch());
      }
    }

    void PreparetStateStart()
    {
      Team.StartCoroutine(SwitchDecision());
    }

    IEnumerator Switch()
    {
      int attempts = 0;
      // Each AISwitch(false) call makes at most one swap and returns true if it did, so the loop
      // stops at the first call with nothing to do, or after three swaps spaced 0.5 s apart.
      while (attempts < 3 && AISwitch(false))
      {
        attempts++;
        yield return new WaitForSeconds(0.5f);
      }
      Team.ReadyForNextTurn = true;
    }

    IEnumerator SwitchDecision()
    {
      // Because && short-circuits, AISwitch(true) runs only when switches remain and WantSwitch
      // agrees, and it only checks.
      bool wantSwitch = Team.SwitchLeft > 0 && WantSwitch() && AISwitch(true) && !Team.Manager.FirstRound;
      if (wantSwitch)
      {
        Team.ReadyForNextTurn = false;
        yield return new WaitForSeconds(Random.Range(0.5f, 2.5f));
        Team.SwitchStart();
        float time = 0.0f;
        // Waits up to 9.5 s of frame time, ending early once the opponent's SwitchCard turns true.
        while (time < 9.5f && !_opponnet.SwitchCard)
        {
          time += Time.deltaTime;
          yield return null;
        }
        _wantSwitch = true;
        Team.SwitchEnd();
      }
      else
      {
        Team.ReadyForNextTurn = true;
      }
    }

    /// <summary>
    /// The result is true when the base random roll says yes, or when no occupied own slot faces an
    /// occupied opponent slot within one index. For example, an occupied own slot 0 with an
    /// occupied opponent slot 1 leaves only the roll to decide.
    /// </summary>
    public override bool WantSwitch()
    {
      bool ss = base.WantSwitch();
      bool op = false;
      if (Team.ActiveCardsSlots.Length >= 1)
      {
        for (int i = 0; i < Team.ActiveCardsSlots.Length; i++)
        {
          int x = Mathf.Max(i - 1, 0);
          int y = Mathf.Min(i + 1, 3);
          for (int j = x; j <= y; j++)
          {
            if (Team.ActiveCardsSlots[i].Occupied && null != _opponnet.ActiveCardsSlots[j] && _opponnet.ActiveCardsSlots[j].Occupied)
            {
              op = true;
              break;
            }
          }
        }
      }
      return !op || ss;
    }

    public override void EndTurn()
    {
      Team.StartCoroutine(EndTurnCor());
    }

    public override bool AISwitch(bool onlyCheck = false)
    {
      if (PrototypeManager.Instance.SwitchProperityPrototype || PrototypeManager.Instance.SwitchPremisionPrototype)
      {
        List<int> revrseReadyPairsToswap = new List<int>();
        List<int> emptyPairsToswap = new List<int>();
        // Inside this branch at least one prototype flag is set, so a slot is eligible only if it
        // is occupied and has switches left. Adjacent eligible pairs go into the first list, and
        // each eligible index goes once into the second.
        for (int i = 1; i < Team.ActiveCardsSlots.Length; i++)
        {
          int j = i - 1;
          int k = i;
          bool savej = Team.ActiveCardsSlots[j] != null && Team.ActiveCardsSlots[j].Occupied && (!PrototypeManager.Instance.SwitchPremisionPrototype && !PrototypeManager.Instance.SwitchProperityPrototype || Team.ActiveCardsSlots[j].IsHaveSwitchsLeft());
          bool savek = Team.ActiveCardsSlots[k] != null && Team.ActiveCardsSlots[k].Occupied && (!PrototypeManager.Instance.SwitchPremisionPrototype && !PrototypeManager.Instance.SwitchProperityPrototype || Team.ActiveCardsSlots[k].IsHaveSwitchsLeft());
          if (savej && savek)
          {
            revrseReadyPairsToswap.Add(j);
            revrseReadyPairsToswap.Add(k);
          }
          if (i == 1 && savej)
          {
            emptyPairsToswap.Add(j);
          }
          if (savek)
          {
            emptyPairsToswap.Add(k);
          }
        }
        if (emptyPairsToswap.Count >= 1)
        {
          for (int i = 0; i < emptyPairsToswap.Count; i++)
          {
            bool isOpponentOpposit = false;
            int x = emptyPairsToswap[i];
            int minX = Mathf.Max(x - 1, 0);
            int maxX = Mathf.Min(x + 1, 3);
            for (int j = minX; j <= maxX; j++)
            {
              if (null != _opponnet.ActiveCardsSlots[j] && _opponnet.ActiveCardsSlots[j].Occupied)
              {
                isOpponentOpposit = true;
                break;
              }
            }
            // This slot has no occupied opponent slot at its index or beside it, so it takes one
            // step toward the first occupied opponent slot if that step lands on an empty own
            // slot.
            if (!isOpponentOpposit)
            {
              int opponnetCardSlotIndex = -1;
              for (int j = 0; j < _opponnet.ActiveCardsSlots.Length; j++)
              {
                if (null != _opponnet.ActiveCardsSlots[j] && _opponnet.ActiveCardsSlots[j].Occupied)
                {
                  opponnetCardSlotIndex = j;
                  break;
                }
              }
              if (opponnetCardSlotIndex != -1)
              {
                // For example, with x = 0 and the first opponent card at 3, the sign is 1 and
                // nextX is 1.
                int xSign = (int)Mathf.Sign(opponnetCardSlotIndex - x);
                int nextX = Mathf.Clamp(x + xSign, 0, 3);
                bool nextXEmptySlot = Team.ActiveCardsSlots[nextX] != null && !Team.ActiveCardsSlots[nextX].Occupied;
                if (nextXEmptySlot)
                {
                  if (!onlyCheck)
                  {
                    Team.SwitchActiveCards(x, nextX, true, true);
                  }
                  return true;
                }
              }
            }
          }
        }
        // The list holds indices two at a time, so Count / 2 pairs exist. With 4 entries, swapMake
        // is 0 or 1, which picks indices (0,1) or (2,3).
        if (revrseReadyPairsToswap.Count >= 2)
        {
          if (!onlyCheck)
          {
            int swapMake = Random.Range(0, revrseReadyPairsToswap.Count / 2);
            Team.SwitchActiveCards(revrseReadyPairsToswap[swapMake * 2], revrseReadyPairsToswap[swapMake * 2 + 1], true, true);
          }
          return true;
        }
      }
      return false;
    }
  }
}
