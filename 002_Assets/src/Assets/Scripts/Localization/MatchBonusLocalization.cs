/*
 * Points a Localize component at the term for one match bonus. LocalizeTo maps each BonusTerm
 * value to its own inspector-assigned term selector. If no Localize component is assigned, a named
 * value changes nothing.
 */
using System;
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Localization {
   public class MatchBonusLocalization : MonoBehaviour {
      public enum BonusTerm { Hit, Goal, GoodJob, Save }

      public Localize Localize;
      public I2TermSelector Hit;
      public I2TermSelector Goal;
      public I2TermSelector GoodJob;
      public I2TermSelector Save;

      public void LocalizeTo( BonusTerm bonusTerm ) {
         switch ( bonusTerm ) {
            case BonusTerm.Hit:
               if ( Localize != null ) {
                  Localize.Term = Hit.Term;
               }
               break;
            case BonusTerm.Goal:
               if ( Localize != null ) {
                  Localize.Term = Goal.Term;
               }
               break;
            case BonusTerm.GoodJob:
               if ( Localize != null ) {
                  Localize.Term = GoodJob.Term;
               }
               break;
            case BonusTerm.Save:
               if ( Localize != null ) {
                  Localize.Term = Save.Term;
               }
               break;
            default:
               // Reached only by a value outside the four named members, such as (BonusTerm)7. The
               // exception is thrown even when Localize is missing.
               throw new ArgumentOutOfRangeException( "bonusTerm" );
         }
      }
   }
}
