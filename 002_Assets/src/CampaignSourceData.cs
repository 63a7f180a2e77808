/*
 * One serializable row of campaign data. It holds season and match numbers, stars, a coin reward
 * range, a chest reward, Eq, background and level names, and eight numbered opponent name and
 * level pairs. Every property passes straight through to a private field marked SerializeField.
 * Unity stores the fields, and code reads and writes through the properties. No setter checks or
 * converts its value.
 */
using System;
using UnityEngine;

[Serializable]
public class CampaignSourceData
{
	public int Season
	{
		get
		{
			return this.season;
		}
		set
		{
			this.season = value;
		}
	}

	public int Match
	{
		get
		{
			return this.match;
		}
		set
		{
			this.match = value;
		}
	}

	public int Stars
	{
		get
		{
			return this.stars;
		}
		set
		{
			this.stars = value;
		}
	}

	/// <summary>
	/// Lower end of the coin reward range. Both ends are stored exactly as given, and no order
	/// between them is enforced.
	/// </summary>
	public int Coinrewmin
	{
		get
		{
			return this.coinrewmin;
		}
		set
		{
			this.coinrewmin = value;
		}
	}

	public int Coinrewmax
	{
		get
		{
			return this.coinrewmax;
		}
		set
		{
			this.coinrewmax = value;
		}
	}

	/// <summary>
	/// The chest reward is kept as raw text, not parsed here.
	/// </summary>
	public string Chestrew
	{
		get
		{
			return this.chestrew;
		}
		set
		{
			this.chestrew = value;
		}
	}

	/// <summary>
	/// Eq is the only float in the row.
	/// </summary>
	public float Eq
	{
		get
		{
			return this.eq;
		}
		set
		{
			this.eq = value;
		}
	}

	public string Background
	{
		get
		{
			return this.background;
		}
		set
		{
			this.background = value;
		}
	}

	/// <summary>
	/// Level is text here, while the opponent levels are integers.
	/// </summary>
	public string Level
	{
		get
		{
			return this.level;
		}
		set
		{
			this.level = value;
		}
	}

	/// <summary>
	/// Opponents come in numbered pairs, from Opponent1 with Opplvl1 up to Opponent8 with Opplvl8.
	/// A row cannot hold more than eight.
	/// </summary>
	public string Opponent1
	{
		get
		{
			return this.opponent1;
		}
		set
		{
			this.opponent1 = value;
		}
	}

	public int Opplvl1
	{
		get
		{
			return this.opplvl1;
		}
		set
		{
			this.opplvl1 = value;
		}
	}

	public string Opponent2
	{
		get
		{
			return this.opponent2;
		}
		set
		{
			this.opponent2 = value;
		}
	}

	public int Opplvl2
	{
		get
		{
			return this.opplvl2;
		}
		set
		{
			this.opplvl2 = value;
		}
	}

	public string Opponent3
	{
		get
		{
			return this.opponent3;
		}
		set
		{
			this.opponent3 = value;
		}
	}

	public int Opplvl3
	{
		get
		{
			return this.opplvl3;
		}
		set
		{
			this.opplvl3 = value;
		}
	}

	public string Opponent4
	{
		get
		{
			return this.opponent4;
		}
		set
		{
			this.opponent4 = value;
		}
	}

	public int Opplvl4
	{
		get
		{
			return this.opplvl4;
		}
		set
		{
			this.opplvl4 = value;
		}
	}

	public string Opponent5
	{
		get
		{
			return this.opponent5;
		}
		set
		{
			this.opponent5 = value;
		}
	}

	public int Opplvl5
	{
		get
		{
			return this.opplvl5;
		}
		set
		{
			this.opplvl5 = value;
		}
	}

	public string Opponent6
	{
		get
		{
			return this.opponent6;
		}
		set
		{
			this.opponent6 = value;
		}
	}

	public int Opplvl6
	{
		get
		{
			return this.opplvl6;
		}
		set
		{
			this.opplvl6 = value;
		}
	}

	public string Opponent7
	{
		get
		{
			return this.opponent7;
		}
		set
		{
			this.opponent7 = value;
		}
	}

	public int Opplvl7
	{
		get
		{
			return this.opplvl7;
		}
		set
		{
			this.opplvl7 = value;
		}
	}

	public string Opponent8
	{
		get
		{
			return this.opponent8;
		}
		set
		{
			this.opponent8 = value;
		}
	}

	public int Opplvl8
	{
		get
		{
			return this.opplvl8;
		}
		set
		{
			this.opplvl8 = value;
		}
	}

	/// <summary>
	/// Unity stores these values under the field names, so renaming a field drops the values
	/// already saved in existing assets.
	/// </summary>
	[SerializeField]
	private int season;

	[SerializeField]
	private int match;

	[SerializeField]
	private int stars;

	[SerializeField]
	private int coinrewmin;

	[SerializeField]
	private int coinrewmax;

	[SerializeField]
	private string chestrew;

	[SerializeField]
	private float eq;

	[SerializeField]
	private string background;

	[SerializeField]
	private string level;

	[SerializeField]
	private string opponent1;

	[SerializeField]
	private int opplvl1;

	[SerializeField]
	private string opponent2;

	[SerializeField]
	private int opplvl2;

	[SerializeField]
	private string opponent3;

	[SerializeField]
	private int opplvl3;

	[SerializeField]
	private string opponent4;

	[SerializeField]
	private int opplvl4;

	[SerializeField]
	private string opponent5;

	[SerializeField]
	private int opplvl5;

	[SerializeField]
	private string opponent6;

	[SerializeField]
	private int opplvl6;

	[SerializeField]
	private string opponent7;

	[SerializeField]
	private int opplvl7;

	[SerializeField]
	private string opponent8;

	/// <summary>
	/// The last opponent level; a null opponent name or a zero level is stored as it is.
	/// </summary>
	[SerializeField]
	private int opplvl8;
}
