/*
 * Pools floating damage numbers: ShowDamage reuses the first idle display or instantiates one from
 * the prefab under this transform. Each display reports activity changes through its signal, and
 * the handler keeps the idle list in step with them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamageDisplaysManager : MonoBehaviour
{
	public GameObject DamageDisplayPrefab;
	/// <summary>
	/// Holds every display created, so listeners can be re-attached on enable and detached on
	/// disable.
	/// </summary>
	private List<DamageDisplay> _allDamageDisplays = new List<DamageDisplay>();
	private List<DamageDisplay> _inactiveDamageDisplays = new List<DamageDisplay>();

	private void OnEnable()
	{
		foreach (var display in _allDamageDisplays)
		{
			display.SignalOnActiveChanged.AddListener(OnDisplayActiveChanged);
		}
	}

	private void OnDisable()
	{
		foreach (var display in _allDamageDisplays)
		{
			display.SignalOnActiveChanged.RemoveListener(OnDisplayActiveChanged);
		}
	}

	public void ShowDamage(int damage)
	{
		if (_inactiveDamageDisplays.Count > 0)
		{
			_inactiveDamageDisplays[0].ShowWithValue(damage);
		}
		else
		{
			InstantiateNewDamageDisplay(damage);
		}
	}

	private void InstantiateNewDamageDisplay(int value)
	{
		if (DamageDisplayPrefab == null)
			throw new Exception("DamageDisplay prefab not assigned!");

		var displayGo = Instantiate(DamageDisplayPrefab, this.transform, false);
		var display = displayGo.GetComponent<DamageDisplay>();
		if (display == null)
			throw new Exception("DamageDisplay prefab does not contain a DamageDisplay component!");

		display.ShowWithValue(value);
		_allDamageDisplays.Add(display);
		// Subscribed here because OnEnable only reached displays that existed when it ran.
		display.SignalOnActiveChanged.AddListener(OnDisplayActiveChanged);
	}

	private void OnDisplayActiveChanged(DamageDisplay display, bool isActive)
	{
		if (isActive)
			_inactiveDamageDisplays.Remove(display);
		else
			_inactiveDamageDisplays.Add(display);
	}
}
