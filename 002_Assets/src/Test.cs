/*
 * Empty Start and Update hooks; attaching this component changes nothing.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
