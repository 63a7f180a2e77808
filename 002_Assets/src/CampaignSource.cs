/*
 * ScriptableObject asset that holds campaign rows. OnEnable replaces a null array with an empty
 * one, so the array is not null after loading.
 */
using System;
using UnityEngine;

[Serializable]
public class CampaignSource : ScriptableObject
{
	private void OnEnable()
	{
		if (this.dataArray == null)
		{
			this.dataArray = new CampaignSourceData[0];
		}
	}

	public CampaignSourceData[] dataArray;

	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;

	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;
}
