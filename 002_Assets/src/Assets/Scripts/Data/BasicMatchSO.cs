/*
 * Serializable record of one match between two team IDs. Both scores start at -1 and Ended starts
 * false until a result is written.
 */
using System;

namespace Assets.Scripts.Data
{
	[Serializable]
	public class BasicMatchSO
	{
		public BasicMatchSO()
		{
			this.Ended = false;
			this.Score1 = -1;
			this.Score2 = -1;
		}

		public BasicMatchSO(string team1ID, string team2ID) : this()
		{
			this.Team1ID = team1ID;
			this.Team2ID = team2ID;
		}

		public bool Ended;

		public int Score1;

		public int Score2;

		public string Team1ID;

		public string Team2ID;
	}
}
