/*
 * ScriptableObject asset holding rows of card player stats. OnEnable swaps a null array for an
 * empty one.
 */
using System;
using UnityEngine;

[Serializable]
public class ProjectCardsPlayers : ScriptableObject
{
	private void OnEnable()
	{
		if (this.dataArray == null)
		{
			this.dataArray = new ProjectCardsPlayersData[0];
		}
	}

	public ProjectCardsPlayersData[] dataArray;

	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;

	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;
}
