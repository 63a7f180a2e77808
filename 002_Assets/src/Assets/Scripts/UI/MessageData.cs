/*
 * Serializable pairing of a string key with an I2 term selector.
 */
using System;
using DorlaVia.I2Utils;
using Assets.Scripts.Core;
using Assets.Scripts.Data;

namespace Assets.Scripts.UI
{
	[Serializable]
	public struct MessageData
	{
		public String Key;
		public I2TermSelector Term;
	}
}
