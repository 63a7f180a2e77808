/*
 * Plain data classes with public fields only; each season record holds a list of match records
 * holding untyped objects.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Playfab
{
	public class SeasonDefCondensed {
		public int eq;
		public int ts;
		public string cRew;
		public string bg;
		public List<MatchDefCondensed> m;
		public int rMin;
		public int rMax;
	}
	
	public class MatchDefCondensed {
		public string n;
		public List<Object> o;
	}
}
