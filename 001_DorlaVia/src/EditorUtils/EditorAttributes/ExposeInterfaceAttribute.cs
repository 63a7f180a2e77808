/*
 * Unity property attribute for fields or properties, carrying a field name in AtField and a
 * position relative to it, after by default.
 */
using System;
using UnityEngine;

namespace DorlaVia.EditorUtils.EditorAttributes
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class ExposeInterfaceAttribute : PropertyAttribute
	{
		public string AtField;
		public PropertyPosition FieldRelativePosition = PropertyPosition.AfterField;

		public ExposeInterfaceAttribute()
		{
		}

		public enum PropertyPosition
		{
			BeforeField = 0,
			AfterField = 1
		}
	}
}
