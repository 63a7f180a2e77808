/*
 * One serializable row of card player stats. It holds an Id, ability and evolution text, integer
 * combat values for hp, attack, speed, defence, armor, shield, spikes and lifedrain, plus a
 * rarity, an attack type and an attack count. Each property passes straight through to a private
 * SerializeField field, with no checks.
 */
using System;
using UnityEngine;

[Serializable]
public class ProjectCardsPlayersData
{
	public string Id
	{
		get
		{
			return this.id;
		}
		set
		{
			this.id = value;
		}
	}

	public string Ability
	{
		get
		{
			return this.ability;
		}
		set
		{
			this.ability = value;
		}
	}

	public int Hp
	{
		get
		{
			return this.hp;
		}
		set
		{
			this.hp = value;
		}
	}

	public int Attack
	{
		get
		{
			return this.attack;
		}
		set
		{
			this.attack = value;
		}
	}

	public int Speed
	{
		get
		{
			return this.speed;
		}
		set
		{
			this.speed = value;
		}
	}

	/// <summary>
	/// Rarity is an int code.
	/// </summary>
	public int Rarity
	{
		get
		{
			return this.rarity;
		}
		set
		{
			this.rarity = value;
		}
	}

	public string Evolution
	{
		get
		{
			return this.evolution;
		}
		set
		{
			this.evolution = value;
		}
	}

	public int Defence
	{
		get
		{
			return this.defence;
		}
		set
		{
			this.defence = value;
		}
	}

	/// <summary>
	/// The attack type is stored as an int code.
	/// </summary>
	public int Attacktype
	{
		get
		{
			return this.attacktype;
		}
		set
		{
			this.attacktype = value;
		}
	}

	public int Attacknum
	{
		get
		{
			return this.attacknum;
		}
		set
		{
			this.attacknum = value;
		}
	}

	public int Armor
	{
		get
		{
			return this.armor;
		}
		set
		{
			this.armor = value;
		}
	}

	public int Shield
	{
		get
		{
			return this.shield;
		}
		set
		{
			this.shield = value;
		}
	}

	public int Spikes
	{
		get
		{
			return this.spikes;
		}
		set
		{
			this.spikes = value;
		}
	}

	public int Lifedrain
	{
		get
		{
			return this.lifedrain;
		}
		set
		{
			this.lifedrain = value;
		}
	}

	/// <summary>
	/// Unity stores these values under the field names, so renaming a field loses the data already
	/// saved in existing assets.
	/// </summary>
	[SerializeField]
	private string id;

	[SerializeField]
	private string ability;

	[SerializeField]
	private int hp;

	[SerializeField]
	private int attack;

	[SerializeField]
	private int speed;

	[SerializeField]
	private int rarity;

	[SerializeField]
	private string evolution;

	[SerializeField]
	private int defence;

	[SerializeField]
	private int attacktype;

	[SerializeField]
	private int attacknum;

	[SerializeField]
	private int armor;

	[SerializeField]
	private int shield;

	[SerializeField]
	private int spikes;

	/// <summary>
	/// Lifedrain is an int like the other combat values, with no range enforced here.
	/// </summary>
	[SerializeField]
	private int lifedrain;
}
