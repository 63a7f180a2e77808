/*
 * Holds a set of prototype feature flags and draws an IMGUI column of toggles for them. GUIDraw
 * takes the instance to edit, so it can be driven from any OnGUI, and it must run inside one
 * because GUI.Toggle works only there. Three pairs of flags are kept mutually exclusive:
 * InitiativeVisualization with DefensePriorityVisualization, SwitchPremisionPrototype with
 * SwitchProperityPrototype and SwitchWithEmpty, and TeammatePrototype with RacePrototype. While
 * one side of a pair is on, the other side is drawn as a plain, unclickable label indented 15
 * pixels.
 */
using UnityEngine;

namespace DorlaVia.EditorUtils
{
	public class PrototypeManager : MonoBehaviour
	{
		/// <summary>
		/// Set in Start, so Instance is null until some PrototypeManager has started, and the one
		/// that starts last replaces it.
		/// </summary>
		private static PrototypeManager _instance;
		
		public bool LimitedRangeMode;
		public bool InitiativePriority;
		public bool InitiativeVisualization;
		public bool DefensePriorityVisualization;
		public bool DrawCard;
		public bool SwitchPremisionPrototype;
		public bool SwitchProperityPrototype;
		public bool TurnTimePrototype;
		public bool TeammatePrototype;
		public bool RacePrototype;
		public bool SwitchWithEmpty;

		public float offset;
		public Texture texture;
		public Texture2D toggleTexture;
		public float Multiplicator = 2;

		public bool _showedMenu;
		
		GUIStyle style = new GUIStyle();
		
		public static PrototypeManager Instance
		{
			get => _instance;
			private set => _instance = value;
		}

		private void Start()
		{
			Instance = this;
		}

		/// <summary>
		/// yOfset moves the whole column down, and multiplicator scales the row width, height and
		/// spacing together.
		/// </summary>
		public static void GUIDraw(PrototypeManager myTarget, float yOfset = 0, float multiplicator = 1)
		{
			// With multiplicator 2 each row is 400 by 60 and rows are 60 apart, so the row at
			// index 3 sits at y = 10 + yOfset + 180.
			var rect = new Rect(10, 10 + yOfset, 200 * multiplicator, 30 * multiplicator);
			var interval = 30 * multiplicator;
			var index = 0;

			myTarget.InitiativePriority = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height), myTarget.InitiativePriority,
				"InitiativePriority");
			index++;
			
			myTarget.LimitedRangeMode = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height), myTarget.LimitedRangeMode,
				"LimitedRangeMode");
			index++;
			
			myTarget.DrawCard = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height), myTarget.DrawCard,
				"DrawCard");
			index++;

			// The pairs are checked in order within one call. Turning InitiativeVisualization on
			// here makes its partner a label in the same frame.
			if (!myTarget.DefensePriorityVisualization)
			{
				myTarget.InitiativeVisualization = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height),
					myTarget.DefensePriorityVisualization ? false : myTarget.InitiativeVisualization, "InitiativeVisualization");
			}
			else
			{
				GUI.Label(new Rect(rect.position.x + 15, rect.position.y + index * interval, rect.width, rect.height), "InitiativeVisualization");
			}

			index++;
			
			if (!myTarget.InitiativeVisualization)
			{
				myTarget.DefensePriorityVisualization = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height),
					myTarget.InitiativeVisualization ? false : myTarget.DefensePriorityVisualization, "DefensePriorityVisualization");
			}
			else
			{
				GUI.Label(new Rect(rect.position.x + 15, rect.position.y + index * interval, rect.width, rect.height), "DefensePriorityVisualization");
			}

			index++;

			if (!myTarget.SwitchProperityPrototype)
			{
				myTarget.SwitchPremisionPrototype = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height),
					myTarget.SwitchProperityPrototype ? false : myTarget.SwitchPremisionPrototype, "SwitchPremisionPrototype");
			}
			else
			{
				GUI.Label(new Rect(rect.position.x + 15, rect.position.y + index * interval, rect.width, rect.height), "SwitchPremisionPrototype");
			}
			index++;

			// SwitchWithEmpty shares this branch, so it becomes a label whenever
			// SwitchPremisionPrototype is on.
			if (!myTarget.SwitchPremisionPrototype)
			{
				myTarget.SwitchProperityPrototype = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height),
					myTarget.SwitchPremisionPrototype ? false : myTarget.SwitchProperityPrototype, "SwitchProperityPrototype");
				
				myTarget.SwitchWithEmpty = GUI.Toggle(new Rect(rect.position.x, rect.position.y + (index + 1) * interval, rect.width, rect.height),
					myTarget.SwitchPremisionPrototype ? false : myTarget.SwitchWithEmpty, "SwitchWithEmpty");
			}
			else
			{
				GUI.Label(new Rect(rect.position.x + 15, rect.position.y + index * interval, rect.width, rect.height), "SwitchProperityPrototype");
				GUI.Label(new Rect(rect.position.x + 15, rect.position.y + (index + 1) * interval, rect.width, rect.height), "SwitchWithEmpty");
			}
			// Both branches use two rows, so the rows below stay aligned either way.
			index += 2;

			myTarget.TurnTimePrototype = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height),
				myTarget.TurnTimePrototype, "TurnTimePrototype");
			index++;
			
			// Same exclusive pairing as above, for TeammatePrototype and RacePrototype.
			if (!myTarget.RacePrototype)
			{
				myTarget.TeammatePrototype = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height),
					myTarget.RacePrototype? false : myTarget.TeammatePrototype, "TeammatePrototype");
			}
			else
			{
				GUI.Label(new Rect(rect.position.x + 15, rect.position.y + index * interval, rect.width, rect.height), "TeammatePrototype");
			}
			index++;

			if (!myTarget.TeammatePrototype)
			{
				myTarget.RacePrototype = GUI.Toggle(new Rect(rect.position.x, rect.position.y + index * interval, rect.width, rect.height), myTarget.TeammatePrototype? false:myTarget.RacePrototype, "RacePrototype");
			}
			else
			{
				GUI.Label(new Rect(rect.position.x + 15, rect.position.y + index * interval, rect.width, rect.height), "RacePrototype");
			}
			index++;
		}
	}
}
