/*
 * A TutorialTask that reports progress. After the base class advances, it sends a game event named
 * by UpgradePlayerTutID, with value 1, when the index has just become 1, that is on the first
 * advance.
 */
using UnityEngine;

using I2.Loc;

using UnityEngine.UI;
using Assets.Scripts.Objects;
using DorlaVia.View.Window;
using DorlaVia.Utils;
using DorlaVia.ExtensionMethods;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using System;
using DG.Tweening;
using Object = System.Object;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "UpgradePlayerTutorialTask", menuName = "DorlaVia/Tutorial/UpgradePlayerTutorialTask")]
    public class UpgradePlayerTutorial : TutorialTask
    {
        public static string UpgradePlayerTutID = "UpgradePlayerTut";
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        protected override void GetNextPart()
        {
            base.GetNextPart();

            // Checked after the base advance. With a single setup, index 1 also closes the window,
            // and the event is still sent.
            switch (CurrentIndex)
            {
                case 1:
                    WindowRef.SendGameEvent(UpgradePlayerTutID, 1);
                    break;
            }
        }
    }
}
