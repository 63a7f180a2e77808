/*
 * Contract for objects that react when the back key is pressed.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using DorlaVia.View.Window;

namespace DorlaVia.View
{
	public interface IBackKeyHandler
	{
		void HandleBackKeyPress();
	}
}
