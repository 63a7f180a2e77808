/*
 * Marker attribute for classes only, inherited by subclasses and allowed once per class.
 */
using System;


namespace DorlaVia.EditorUtils.EditorAttributes
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public sealed class LorvitorEditAttribute : Attribute
	{
		/// <inheritdoc />
		public LorvitorEditAttribute()
		{
		}
	}

}
