/*
 * Supplies the default card AI behaviour. EndTurn marks the team ready and refills its active
 * slots. AISwitch never switches, and WantSwitch says yes about 30% of the time once the player
 * has unlocked switching.
 */
using DorlaVia.Server.Playfab;
using Facebook.Unity;
using DorlaVia.Utils;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.AI
{
  public class BaseCardsAI
  {
    public Assets.Scripts.Screens.LevelScreen.LevelTeamController Team;

    public BaseCardsAI(Assets.Scripts.Screens.LevelScreen.LevelTeamController levelTeamController)
    {
      Team = levelTeamController;
    }

    public virtual void EndTurn()
    {
      Team.ReadyForNextTurn = true;
      Team.StartCoroutine(EndTurnCor());
    }

    public IEnumerator EndTurnCor()
    {
      int count = 0;
      // Moves stack index 0 into the active slots once per frame until four are active, the stack
      // empties, or 100 moves are made.
      while (Team.NumActiveCards() < 4 && Team.NumStackCards() > 0 && count < 100)
      {
        count++;
        Team.MoveFromStackToActive(0);
        yield return null;
      }
    }

    public virtual bool AISwitch(bool onlyCheck = false)
    {
      return false;
    }

    public virtual bool WantSwitch()
    {
      return Singleton<PlayfabManager>.Instance.Player.IsUnlockedSwitch() && Random.value > 0.7f;
    }

  }
}
