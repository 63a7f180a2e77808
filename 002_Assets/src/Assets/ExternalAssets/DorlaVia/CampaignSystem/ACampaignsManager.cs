using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using System.Collections.Generic;
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using System;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem {
	/// <summary>
	/// Holds the ordered seasons. Lookups by ID need the dictionary that Start builds, while
	/// index-based queries read the list directly.
	/// </summary>
	public abstract class ACampaignsManager : MonoBehaviour {
		[Tooltip("Use this option if this manager is the main one (Present in the Main Menu)")]
		public bool SetAsMainCampaignManager;

		//The Global Event `Dispatcher` is controlled within the Campaign Manager -- however, this could be passed as a parameter for the ACampaign constructors
		#region Global Event Variables

		//Event Dispatcher for Notifying Overall Campaign Event Changes
		private event Action<CampaignGlobalChangeType> DataChangeEvent;

		/// <summary>
		/// Event that is dispatched everytime a Campaign Data Change occurs, eg.:
		/// - Season / Match Unlocked
		/// - Season Scores / Stars Earned
		/// - Total Match Score / Stars Earned
		/// </summary>
		/// <value>The on data change event.</value>
		public Action<CampaignGlobalChangeType> OnDataChangeEvent { 
			get{ return DataChangeEvent; }
			// Assigning with = replaces every subscriber; += on the property also works, through
			// get then set.
			set{ DataChangeEvent = value; }
		}

		/// <summary>
		/// Dispatches the campaign manager data change event.
		/// </summary>
		/// <param name="changeType">Change type.</param>
		public void DispatchDataChangeEvent (CampaignGlobalChangeType changeType){
			// With no subscribers, the change is dropped.
			if (DataChangeEvent != null)
				DataChangeEvent (changeType);
		}

		#endregion

		#region Signals

		private readonly strange.extensions.signal.impl.Signal<string> _signalOnSeasonSelected = new strange.extensions.signal.impl.Signal<string> ();
		public strange.extensions.signal.impl.Signal<string> SignalOnSeasonSelected{
			get { return _signalOnSeasonSelected; }
		}
		private readonly strange.extensions.signal.impl.Signal<string, string> _signalOnMatchSelected = new strange.extensions.signal.impl.Signal<string, string> ();
		public strange.extensions.signal.impl.Signal<string, string> SignalOnMatchSelected{
			get { return _signalOnMatchSelected; }
		}

		#endregion

		#region Queries

		/// <summary>
		/// Gets the season with the ID defined in the parameter.
		/// </summary>
		/// <returns>The season.</returns>
		/// <param name="seasonID">Season ID</param>
		public ASeason GetSeason (string seasonID){
			ASeason season = null;
			// Returns null before Start has built the dictionary; a null seasonID makes
			// TryGetValue throw.
			if (_seasonsDictionary != null)
				_seasonsDictionary.TryGetValue (seasonID, out season);
			return season;
		}

		/// <summary>
		/// Gets the season match.
		/// </summary>
		/// <returns>The season match.</returns>
		/// <param name="seasonID">Season ID</param>
		/// <param name="matchID">Match ID</param>
		public ASeasonMatch GetSeasonMatch(string seasonID, string matchID){
			ASeason season = GetSeason(seasonID);
			if (season == null)
				return null;
			return season.GetSeasonMatch (matchID);
		}

		public ASeason GetFirstSeason(){
			if ((_seasons == null) || (_seasons.Count == 0))
				return null;
			return _seasons[0] as ASeason;
		}

		public ASeason GetSeason(int index){
			if ((_seasons == null) || (_seasons.Count == 0) || (index < 0) || (index >= _seasons.Count))
				return null;
			return _seasons[index] as ASeason;
		}

		/// <summary>
		/// Gets the next season.
		/// </summary>
		/// <returns><c>true</c>, if this is a valid season, <c>false</c> otherwise.</returns>
		/// <param name="seasonID">Season ID</param>
		/// <param name="nextSeasonID">Next season the next season ID</param>
		public bool GetNextSeason(string seasonID, out string nextSeasonID){
			for (int i = 0; i < _seasons.Count; i++) {
				ASeason s = _seasons [i] as ASeason;
				if (s.UniqueID.Value == seasonID) {
					// For the last season this still returns true, with a null nextSeasonID; false
					// only means the ID was not found.
					if (i < _seasons.Count - 1) {
						nextSeasonID = _seasons [i + 1].UniqueID.Value;
						return true;
					} else {
						nextSeasonID = null;
						return true;
					}
				}
			}
			nextSeasonID = null;
			return false;
		}

		/// <summary>
		/// Gets the next season.
		/// </summary>
		/// <returns>The next season.</returns>
		/// <param name="seasonID">Season ID</param>
		public ASeason GetNextSeason(string seasonID){
			for (int i = 0; i < _seasons.Count; i++) {
				ASeason s = _seasons [i] as ASeason;
				if (s.UniqueID.Value == seasonID) {
					if (i < _seasons.Count - 1) {
						return _seasons[i + 1] as ASeason;
					} else {
						return null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the next match.
		/// </summary>
		/// <returns><c>true</c>, if this is a valid season match, <c>false</c> otherwise.</returns>
		/// <param name="seasonID">Season ID</param>
		/// <param name="matchID">Match ID</param>
		/// <param name="nextSeasonID">Next Season ID</param>
		/// <param name="nextMatchID">Next Match ID</param>
		public bool GetNextMatch(string seasonID, string matchID, out string nextSeasonID, out string nextMatchID){
			ASeason currSeason = GetSeason (seasonID);
			if (currSeason == null) {
				Debug.LogWarningFormat ("[CampaignsManager] GetNextMatch() Season with ID \"{0}\" not found!", seasonID);
				nextSeasonID = null;
				nextMatchID = null;
				return false;
			}
			string nextMatch;
			// Three successful outcomes: the next match in the same season, the first match of the
			// next season, or null/null with true at the end of the campaign. False means the
			// season or match is unknown.
			if (currSeason.GetNextMatch (matchID, out nextMatch)) {
				if (nextMatch != null) {
					nextSeasonID = seasonID;
					nextMatchID = nextMatch;
					return true;
				}
				// end of season
				string nextSeason;
				if (GetNextSeason (seasonID, out nextSeason)) {
					if (nextSeason != null) {
						nextSeasonID = nextSeason;
						// Assumes every season after the first has at least one match.
						nextMatchID = GetSeason (nextSeasonID).GetFirstMatch ().UniqueID.Value;
						return true;
					} else {
						//latest season match returned
						nextSeasonID = null;
						nextMatchID = null;
						return true;
					}
				}
			}
			//Invalid Season / Match with that ID
			nextSeasonID = null;
			nextMatchID = null;
			return false;
		}

		/// <summary>
		/// Gets the current match based some parameters that you can specify yourself, e.g.: last unlocked match
		/// </summary>
		/// <returns><c>true</c>, if current match was gotten, <c>false</c> otherwise.</returns>
		/// <param name="seasonID">Season ID.</param>
		/// <param name="matchID">Match ID.</param>
		/// <param name="lastCampID">The last Campaign ID.</param>
		/// <param name="lastMatchID">The last Match ID.</param>
		public bool GetCurrentMatch(out string seasonID, out string matchID, string lastCampID, string lastMatchID){
			ASeasonMatch currMatch = null;
			string nextSeasonID = null;
			string nextMatchID = null;
			//Check if the LatestSeason and LatestMatch are really "Unlocked" by the player
			if (!string.IsNullOrEmpty (lastCampID) && !string.IsNullOrEmpty (lastMatchID)) {
				ASeason lastSeason = GetSeason(lastCampID);
				ASeasonMatch lastSeasonMatch = lastSeason == null ? null : lastSeason.GetSeasonMatch (lastMatchID);
				if ((lastSeasonMatch != null) && (lastSeasonMatch.IsUnlocked)) {
					//Valid current match
					currMatch = lastSeasonMatch;
					nextSeasonID = lastCampID;
					nextMatchID = lastMatchID;
				}
			}
			//No valid current match ID data has been passed as parameters or the current match is not unlocked
			if (currMatch == null) {
				// Requires at least one season with at least one match.
				currMatch = _seasons[0].GetFirstMatch();	
				nextSeasonID = _seasons[0].UniqueID.Value;
				nextMatchID = _seasons[0].GetFirstMatch().UniqueID.Value;
			}
			//Now we have a valid unlocked current match to start with

			//Iterate the Current Match until a Match with "isUnlocked" = false is found
			seasonID = nextSeasonID;
			matchID = nextMatchID;
			// Walks forward while matches are unlocked, leaving the out parameters on the last
			// unlocked one. E.g. with A(m1, m2) and B(m1), where only B/m1 is locked, the result
			// is A, m2 and true. If the first match is locked, the loop is skipped and the result
			// is that match with true.
			while ((currMatch != null) && (currMatch.IsUnlocked)) {
				seasonID = nextSeasonID;
				matchID = nextMatchID;

				GetNextMatch (seasonID, matchID, out nextSeasonID, out nextMatchID);
				// Reaching the end with everything unlocked returns false, but seasonID and
				// matchID still hold the final unlocked match.
				if ((nextSeasonID == null) || (nextMatchID == null)) {
					//end of game
					return false;
				}
				ASeason s = GetSeason (nextSeasonID);
				if(s == null){
					return false;
				}
				currMatch = s.GetSeasonMatch (nextMatchID);
			}

			//Return data of the last match unlocked

			//Return whether or not it is even possible to start the game
			return true;
		}

		/// <summary>
		/// Gets the current match with default last campID and matchID parameters <see cref="GetCurrentMatch(out string seasonID, out string matchID, string lastCampID, string lastMatchID)"/>
		/// </summary>
		/// <returns><c>true</c>, if current match was gotten, <c>false</c> otherwise.</returns>
		/// <param name="seasonID">Season ID.</param>
		/// <param name="matchID">Match ID.</param>
		public virtual  bool GetCurrentMatch(out string seasonID, out string matchID){
			return GetCurrentMatch (out seasonID, out matchID, LatestSeasonID, LatestMatchID);
		}

		/// <summary>
		/// Checks and returns a season with a claimable reward
		/// </summary>
		/// <returns>The season with claimable reward.</returns>
		public ASeason GetSeasonWithClaimableReward(){
			for (int i = 0; i < _seasons.Count; i++) {
				ASeason s = _seasons [i] as ASeason;
				if (s.HasClaimableReward())
					return s;
			}
			return null;
		}

		/// <summary>
		/// Checks and returns the ID of a season with a claimable reward
		/// </summary>
		/// <returns>The season with claimable reward ID.</returns>
		public string GetSeasonIDWithClaimableReward(){
			ASeason s = GetSeasonWithClaimableReward ();
			return s == null ? null : s.UniqueID.Value;
		}

		/// <summary>
		/// Gets the last unlocked season.
		/// </summary>
		/// <returns>The last unlocked season.</returns>
		public ASeason GetLastUnlockedSeason(){
			ASeason r = null;
			// Stops at the first locked season, so seasons unlocked after a gap are ignored;
			// returns null when the first season is locked.
			for (int i = 0; i < _seasons.Count; i++) {
				ASeason s = _seasons [i] as ASeason;
				if (s.IsUnlocked) r = s;
				else return r;
			}
			return r;
		}

		/// <summary>
		/// Gets the last unlocked season identifier.
		/// </summary>
		/// <returns>The last unlocked season identifier.</returns>
		public string GetLastUnlockedSeasonID(){
			ASeason s = GetLastUnlockedSeason ();
			return s == null ? null : s.UniqueID.Value;
		}

		/// <summary>
		/// Gets the index of the last unlocked season.
		/// </summary>
		/// <returns>The last unlocked season's index.</returns>
		public int GetLastUnlockedSeasonIndex(){
			// Returns 0 both when only the first season is unlocked and when none is.
			int indexOfLastUnlockedSeason = 0;
			for (int i = 0; i < _seasons.Count; i++) {
				ASeason s = _seasons [i] as ASeason;
				if (s.IsUnlocked) indexOfLastUnlockedSeason = i;
				else return indexOfLastUnlockedSeason;
			}
			return indexOfLastUnlockedSeason;
		}

		/// <summary>
		/// Gets the season index.
		/// </summary>
		/// <returns>The season with the specific season ID passed in the parameters.</returns>
		/// <param name="cmpID">Season ID</param>
		public int GetSeasonIndex(string cmpID){
			for (int i = 0; i < Seasons.Count; i++)
				if (cmpID == Seasons [i].UniqueID.Value)
					return i;
			return -1;
		}
		/// <summary>
		/// Gets the season index.
		/// </summary>
		/// <returns>The season with the least amount of crowns required.</returns>
		/// <param name="crowns">Crowns</param>
		public int GetSeasonIndex(int crowns){
			// Assumes the seasons are ordered by increasing first-match crown requirement. E.g.
			// with requirements 0, 10 and 25, 12 crowns give 1; fewer crowns than any requirement
			// give 0.
			int indexOfSeasonWithTheLeastCrowns = 0;
			for (int i = 0; i < Seasons.Count; i++)
				if (crowns >= Seasons [i].GetFirstMatch ().CrownsRequirement.CrownsToUnlock)
					indexOfSeasonWithTheLeastCrowns = i;
				else
					break;
			return indexOfSeasonWithTheLeastCrowns;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// -1 marks a count that has not been computed yet.
		/// </summary>
		private int _unlockedStars = -1;
		public int GetTotalStarsUnlocked(){
			//If _unlockedstars is less than 0, get the number of stars unlocked
			if (_unlockedStars < 0)
				UpdateTotalStarsCount ();
			return _unlockedStars;
		}

		public void RefreshLatestMatchProperties(){
			// Goes through the virtual overload, which starts from the current LatestSeasonID and
			// LatestMatchID.
			GetCurrentMatch (out _latestSeasonID, out _latestMatchID);
		}

		/// <summary>
		/// Saves the player campaign data if there are any changes to be saved.
		/// Only saves a campaign season: data / stars progress needs changing, to save on that specific season.
		/// </summary>
		public void SaveIfNeeded(){
			if (_seasons == null)
				return;
			for (int i = 0; i < _seasons.Count; i++)
				_seasons [i].SaveIfNeeded ();
		}
		#endregion

		#region Private Parameters
		private string _latestSeasonID;
		public string LatestSeasonID{
			get { return _latestSeasonID; }
		}
		private string _latestMatchID;
		public string LatestMatchID{ 
			get { return _latestMatchID; }
		}
		/// <summary>
		/// Static and shared; the last manager to call SetAsMainManager wins.
		/// </summary>
		private static ACampaignsManager _mainManager;
		public static ACampaignsManager MainManager{
			get { return _mainManager; }
		}
		private readonly strange.extensions.signal.impl.Signal _onMatchStarted = new strange.extensions.signal.impl.Signal ();
		public strange.extensions.signal.impl.Signal OnMatchStarted{
			get{ return _onMatchStarted; }
		}

		#region Seasons List / Dictionary

		[SerializeField]
		private List<ASeason> _seasons = new List<ASeason> ();
		public List<ASeason> Seasons{
			get { return _seasons; }
		}

		private Dictionary<string, ASeason> _seasonsDictionary;

		#endregion
		#endregion

		#region abstract methods

		/// <summary>
		/// Starts the match and calls the necessary methods.
		/// </summary>
		/// <returns><c>true</c>, if match was started, <c>false</c> otherwise.</returns>
		/// <param name="seasonID">Season ID.</param>
		/// <param name="matchID">Match ID.</param>
		public abstract bool StartMatch (string seasonID, string matchID);

		#endregion
		#region virtual methods

		protected virtual void Start(){
			if (SetAsMainCampaignManager)
				SetAsMainManager ();
			_seasonsDictionary = new Dictionary<string, ASeason> (_seasons.Count);
			for (int i = 0; i < _seasons.Count; i++) {
				ASeason c = _seasons [i] as ASeason;
				// SeasonIndex is 1-based, unlike the list index.
				c.SeasonIndex = i + 1; //Setting a index to the season (if all hardcoded values were changed)
				if(_seasonsDictionary.ContainsKey(c.UniqueID.Value))
					Debug.LogErrorFormat ("Season: {0}, count: {1}", c.UniqueID.Value, _seasonsDictionary.Count);
				_seasonsDictionary.Add (c.UniqueID.Value, c);
				//Link the change of seasons to the campaign manager -- useful for checking other seasons that have an intertwined progress
				c.GlobalChangeSignal.AddListener (OnCampaignGlobalChange);
			}
			//Link the data which is from other's season so this season can access, eg.: stars needed
			for(int i = 0;i<_seasons.Count;i++)
				_seasons[i].LinkMatchRequirementObjects (this);
			for (int i = 0; i < _seasons.Count; i++)
				_seasons[i].LinkSeasonRequirementObjects (this);
			for (int i = 0; i < _seasons.Count; i++)
				_seasons[i].LinkGlobalRequirementObjects (this);
			
			// Listeners are attached before this point, so season changes raised from here on
			// reach OnCampaignGlobalChange.
			UpdateTotalStarsCount ();
			SaveIfNeeded ();
			// Starts from the first match of the first season rather than the stored Latest IDs,
			// and needs at least one season that has a match.
			GetCurrentMatch (out _latestSeasonID, out _latestMatchID, GetFirstSeason().UniqueID.Value, _seasons[0].GetFirstMatch().UniqueID.Value);
		}

		private bool _updatingUnlocks = false;
		protected virtual void OnCampaignGlobalChange(ASeason season, CampaignGlobalChangeType changeType){
			if (!_updatingUnlocks && (changeType != CampaignGlobalChangeType.MatchUnlock)) { 
				_updatingUnlocks = true;
				_updatingUnlocks = false;
			}
			// Every change is forwarded; the total star count is recomputed only for SeasonStars.
			DispatchDataChangeEvent (changeType);

			if (changeType == CampaignGlobalChangeType.SeasonStars) 
				UpdateTotalStarsCount ();
		}
		#endregion
		/// <summary>
		/// Sets the current CampaignsManager as the main manager.
		/// </summary>
		public void SetAsMainManager (){
			_mainManager = this;
		}
		#region Internal Managing

		private void UpdateTotalStarsCount (){
			int numberOfUnlockedStars = 0;
			for (int i = 0; i < _seasons.Count; i++) {
				ASeason c = _seasons [i] as ASeason;
				numberOfUnlockedStars += c.GetNumberOfUnlockedStars();
			}
			// TotalStars is dispatched only when the sum actually changes.
			if (_unlockedStars != numberOfUnlockedStars) {
				_unlockedStars = numberOfUnlockedStars;
				DispatchDataChangeEvent(CampaignGlobalChangeType.TotalStars);
			}
		}

		#endregion
	}
}
