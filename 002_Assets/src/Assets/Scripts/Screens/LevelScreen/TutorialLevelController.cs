/*
 * Runs an in-match tutorial made of three tutorial tasks, shown one at a time and only while the
 * player has no multiplayer wins. InitializeTutorial attaches to a MatchManager once, listening to
 * its end-turn and end-battle events, and then asks CallTutorialList to open the first task not
 * yet marked played. When the tutorial window completes, CompleteTutorialCallBack advances the
 * turn, marks that task played and logs progress. The next end-turn event then opens the following
 * task. EndBattle detaches everything so the next match sets up again, and the first task's step
 * callback spawns and removes hint bubbles over the players.
 */
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Localization;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;
using WindowManager = DorlaVia.View.Window.WindowManager;

namespace Assets.Scripts.Screens.LevelScreen
{
	//Filename must be same as the derived class name for all GameHintControllers
	// ReSharper disable once InconsistentNaming
	public class TutorialLevelController : TutorialBaseController
	{

		//Prefab of bubbles you see under in MatchManager timeline at the start of the game
		[SerializeField] public GameObject HintBubblePrefab;
	
		[SerializeField] public TutorialLocalization TutorialLocalization;
		
		[SerializeField] public Button Continue;
		
		//Instanciated prefabs you see over each tile 
		private GameObject _activeBubble1;
		private GameObject _activeBubble2;
		
		private List<Button> _buttonsArray = new List<Button>();
		
		
		/****Game Tutorials Section****/
		
		//First Tutorial with 3 steps
		[SerializeField] public TutorialTask GameTutorial1;
		//Second Tutorial with 1 step
		[SerializeField] public TutorialTask GameTutorial2;
		//Third Tutorial with 1 step
		[SerializeField] public TutorialTask GameTutorial3;

		/// <summary>
		/// Kept so the third task's context receives the object the tutorial was initialised with,
		/// while the first two tasks pass _manager.
		/// </summary>
		private Object _parentController;

		private bool _tutorialStarted;
		/// <summary>
		/// Prevents a second subscription to the manager's events on repeated InitializeTutorial
		/// calls; EndBattle resets it.
		/// </summary>
		private bool _wasSetup;
		private MatchManager _manager;
		

		/// <summary>
		/// True only while MatchesWonMultiplayer is zero or below, so once a multiplayer win is
		/// recorded every tutorial entry point returns early.
		/// </summary>
		public override bool IsReadyToStart()
		{
			return !(GlobalData.StatsData.MatchesWonMultiplayer > 0);
		}
		
		public override void InitializeTutorial(Object parentController)
		{
			_parentController = parentController;

			// If the parent is not a MatchManager, _manager stays unset, and any branch below that
			// dereferences it raises a NullReferenceException that CallTutorialList catches.
			if (!_wasSetup && _parentController is MatchManager)
			{
				SetUp((MatchManager)_parentController);
			}
			
			CallTutorialList();
		}
		
		public override void CallTutorialList()
		{
			try
			{
				// Checked here too because InitializeTutorial calls in directly, not only through
				// TutorialEndTurnCheck.
				if (!IsReadyToStart())
				{
					return;
				}

				// The branch order means one call opens at most one window, for the earliest task
				// whose played flag is still false.
				if (GameTutorial1 != null && !GlobalData.HintsData.GameTutorial1Played)
				{
					_manager.PauseButton.gameObject.SetActive(false);
					
					// The list is positional: the three null entries leave the first three slots
					// without a GUI target, and the NextTurn button fills the fourth.
					var guis = new List<GameObject>
					{
						null,
						null,
						null,
						_manager.NextTurn.gameObject
					};
					
					// Only this task passes FirstTutorialsSteps, so bubbles are spawned only
					// during the first tutorial.
					WindowManager.Instance.OpenWindowOnRoot(WindowID.TutorialMain, 
						new TutorialContext(GameTutorial1, TutorialMainWindow.GetObjectTransforms(guis), _manager, true, false, FirstTutorialsSteps), 
						CompleteTutorialCallBack,
						null);
				}
				else if (GameTutorial2 != null && !GlobalData.HintsData.GameTutorial2Played)
				{
					// Turns off the NextTurn highlight that step 3 of the first task switched on.
					_manager.ActivateHighlightNextTurn(false);
					
					// Assumes player1's slot 0 holds an attached card; a null along this chain is
					// caught below as a NullReferenceException.
					var guis = new List<GameObject>
					{
						_manager.player1.ActiveCardsSlots[0].AttachedCard.View.GetHealthElem().Text.gameObject,
						_manager.player1.ActiveCardsSlots[0].AttachedCard.View.GetAbilityElem().gameObject,
						_manager.NextTurn.gameObject
					};
					
					WindowManager.Instance.OpenWindowOnRoot(WindowID.TutorialMain, 
						new TutorialContext(GameTutorial2, TutorialMainWindow.GetObjectTransforms(guis),_manager, true, true), 
						CompleteTutorialCallBack,
						null);
				}
				else if (GameTutorial3 != null && !GlobalData.HintsData.GameTutorial3Played)
				{
					var guis = new List<GameObject>
					{
						_manager.player1.ActiveCardsSlots[0].AttachedCard.View.GetHealthElem().Text.gameObject,
						_manager.player2.ActiveCardsSlots[0].AttachedCard.View.GetHealthElem().Text.gameObject,
						_manager.player1.ActiveCardsSlots[0].AttachedCard.View.GetInitiativeElem().Text.gameObject,
						_manager.NextTurn.gameObject
					};
					
					// Passes _parentController where the other branches pass _manager.
					WindowManager.Instance.OpenWindowOnRoot(WindowID.TutorialMain, new TutorialContext(GameTutorial3, TutorialMainWindow.GetObjectTransforms(guis),
							_parentController, true, true), 
							CompleteTutorialCallBack,
							null);
				}
			}
			catch (System.NullReferenceException exception)
			{
				HandleException(exception, "NullReferenceException");
			}
			catch (System.InvalidCastException exception)
			{
				HandleException(exception, "InvalidCastException");
			}
			catch (GameTutorialException exception)
			{
				HandleException(exception, "GameTutorialException");
			}
		}
		
		public override void CallTutorialEvent(string eventName, object data = null)
		{
			// Only "DestroyBubbles" is handled; any other event name and the data argument are
			// ignored.
			switch (eventName)
			{
				case "DestroyBubbles":
					DestroyBubbles();
					break;
			}
		}
		
		/// <summary>
		/// Reuses CallTutorialList's flag order to work out which task just closed. For example,
		/// with task 1 played and task 2 not, it marks GameTutorial2Played and logs the ability
		/// step. The turn is advanced before the flag is set.
		/// </summary>
		private void CompleteTutorialCallBack(WindowReturnData data)
		{
			_manager.TutNextTurn();
			
			if (!GlobalData.HintsData.GameTutorial1Played)
			{
				// Clears any bubble the first task's steps left behind.
				DestroyBubbles();
				GlobalData.HintsData.TutorialCompleted(new List<string> {"GameTutorial1Played"}, false);
				FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._0_02_TutPressedNextTurn);
			}
			else if (!GlobalData.HintsData.GameTutorial2Played)
			{
				GlobalData.HintsData.TutorialCompleted(new List<string> {"GameTutorial2Played"}, false);
				FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._0_03_TutAbility);
			}
			else if (!GlobalData.HintsData.GameTutorial3Played)
			{
				// Only the last task passes true as the second argument to TutorialCompleted.
				GlobalData.HintsData.TutorialCompleted(new List<string> {"GameTutorial3Played"}, true);
				FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._0_04_TutInitiative);
			}
		}
		
		private void SetUp(MatchManager manager)
		{
			// Set before subscribing, so a repeated InitializeTutorial during the same match skips
			// adding duplicate listeners.
			_wasSetup = true;
			_manager = manager;
			
			_manager.OnEndTurn.AddListener(TutorialEndTurnCheck);
			_manager.OnEndBattle.AddListener(EndBattle);
		}
		
		/// <summary>
		/// The bool argument is ignored. Removing both listeners and clearing _manager lets the
		/// next InitializeTutorial hook the new match.
		/// </summary>
		private void EndBattle(bool obj)
		{
			if (_manager != null)
			{
				_wasSetup = false;
				_manager.OnEndTurn.RemoveListener(TutorialEndTurnCheck);
				_manager.OnEndBattle.RemoveListener(EndBattle);
				_manager = null;
			}
		}

		/// <summary>
		/// Copies each target's anchors and pivot, then lifts the bubble by a multiple of the
		/// target's height: 2.5 heights for the first and 0.5 for the second, so a 40-unit-high
		/// target puts the first bubble 100 units up.
		/// </summary>
		private void SetBubblesPosition(GameObject bubble1, GameObject bubble2)
		{
			_activeBubble1 = Instantiate(HintBubblePrefab);
			_activeBubble1.transform.SetParent(bubble1.transform);
			_activeBubble1.transform.localScale = new Vector3(1, 1, 1);

			_activeBubble2 = Instantiate(HintBubblePrefab);
			_activeBubble2.transform.SetParent(bubble2.transform);
			_activeBubble2.transform.localScale = new Vector3(1, 1, 1);
			
			RectTransform bubbleTM = _activeBubble1.GetComponent<RectTransform>();
			RectTransform bubble1TM = bubble1.transform.GetComponent<RectTransform>();
			
			bubbleTM.anchorMin = bubble1TM.anchorMin;
			bubbleTM.anchorMax = bubble1TM.anchorMax;
			bubbleTM.pivot = bubble1TM.pivot;

			bubbleTM.anchoredPosition =
				new Vector2(bubble1TM.anchoredPosition.x, bubble1TM.anchoredPosition.y +
				                                          (bubble1TM.sizeDelta.y * 2.5f));
			
			
			RectTransform bubble2TM = _activeBubble2.GetComponent<RectTransform>();
			RectTransform bubble2sTM = bubble2.transform.GetComponent<RectTransform>();
			
			bubble2TM.anchorMin = bubble2sTM.anchorMin;
			bubble2TM.anchorMax = bubble2sTM.anchorMax;
			bubble2TM.pivot = bubble2sTM.pivot;

			bubble2TM.anchoredPosition =
				new Vector2(bubble2sTM.anchoredPosition.x, bubble2sTM.anchoredPosition.y +
				                                           (bubble2sTM.sizeDelta.y * 0.5f));
			
			_activeBubble1.GetComponent<Animator>().SetBool("Created", true);
			_activeBubble2.GetComponent<Animator>().SetBool("Created", true);
		}
		
		/// <summary>
		/// Only fires the Animator trigger through DestroyBubble; the GameObjects themselves are
		/// not destroyed in this class, just forgotten.
		/// </summary>
		private void DestroyBubbles()
		{
			if (_activeBubble1 != null)
			{
				DestroyBubble(_activeBubble1);
				_activeBubble1 = null;
			}

			if (_activeBubble2 != null)
			{
				DestroyBubble(_activeBubble2);
				_activeBubble2 = null;
			}
		}
		
		private void DestroyBubble(GameObject bubble)
		{
			if (bubble != null)
			{
				var anim = bubble.GetComponent<Animator>();
				anim.SetTrigger("Destroy");
			}
		}
		
		 /// <summary>
		 /// Placed as first sibling so it draws behind the parent's other UI children. The y offset
		 /// is the parent's height times offsetMulti, so a 300-unit parent with -0.16 puts the
		 /// bubble 48 units lower.
		 /// </summary>
		 private GameObject SetBubblePosition(GameObject bubbleParent, global::DorlaVia.I2Utils.I2TermSelector term, float offsetMulti)
		{
			GameObject hintBubble = Instantiate(HintBubblePrefab);
			hintBubble.transform.SetParent(bubbleParent.transform);
			hintBubble.transform.SetAsFirstSibling();
			hintBubble.transform.localScale = new Vector3(0.95f, 0.9f, 0.9f);

			RectTransform rectTM = hintBubble.GetComponent<RectTransform>();
			RectTransform player1TM = bubbleParent.transform.GetComponent<RectTransform>();
			
			rectTM.anchorMin = player1TM.anchorMin;
			rectTM.anchorMax = player1TM.anchorMax;
			rectTM.pivot = player1TM.pivot;

			rectTM.anchoredPosition =
				new Vector2(player1TM.anchoredPosition.x, player1TM.anchoredPosition.y +
				                                          (player1TM.sizeDelta.y * offsetMulti));
			
			hintBubble.GetComponent<Animator>().SetBool("Created", true);

			return hintBubble;
		}
		
		/// <summary>
		/// Step 1 shows a bubble over the opponent. Step 2 moves it to the player and fades the
		/// opponent's bubble. Step 3 removes it and highlights NextTurn. Any other step value does
		/// nothing.
		/// </summary>
		private void FirstTutorialsSteps(int steps)
		{
			if (steps == 1)
			{
				_activeBubble2 = SetBubblePosition(_manager.player2.gameObject, TutorialLocalization.Opponent, -0.16f);
			}

			if (steps == 2)
			{
				_activeBubble1 = SetBubblePosition(_manager.player1.gameObject, TutorialLocalization.Player, 0.2f);
				DestroyBubble(_activeBubble2);
				_activeBubble2 = null;
			}

			if (steps == 3)
			{
				DestroyBubble(_activeBubble1);
				_activeBubble1 = null;
				_manager.ActivateHighlightNextTurn(true);
			}
		}
		
		private void EnableButton(Button button)
		{
			button.interactable = true;
			button.GetComponent<Image>().raycastTarget = true;
		}
		
		/// <summary>
		/// Clearing raycastTarget as well as interactable stops disabled buttons from catching
		/// clicks.
		/// </summary>
		private void DisableAllButtons()
		{
			foreach (Button button in _buttonsArray)
			{
				button.interactable = false;
				button.GetComponent<Image>().raycastTarget = false;
			}
		}
		
		/// <summary>
		/// Subscribed to OnEndTurn. It opens task 2 or task 3 only once the previous task is marked
		/// played, so task 1 is opened only through InitializeTutorial.
		/// </summary>
		private void TutorialEndTurnCheck()
		{
			if (!IsReadyToStart())
			{
				return;
			}
			
			if(GlobalData.HintsData.GameTutorial1Played && !GlobalData.HintsData.GameTutorial2Played)
			{
				CallTutorialList();
			}
			else if (GlobalData.HintsData.GameTutorial2Played && !GlobalData.HintsData.GameTutorial3Played)
			{
				CallTutorialList();
			}
		}
	}
}
