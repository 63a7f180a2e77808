/*
 * Declares interfaces for exposing language source data, resolving named parameter values and
 * loading typed assets from bundle paths.
 */
using System;
using UnityEngine;


namespace I2.Loc
{
	public interface ILanguageSource
	{
		LanguageSourceData SourceData { get; set; }
	}

	public interface ILocalizationParamsManager
	{
        string GetParameterValue(string Param);
    }

    #region Interfaces
    public interface IResourceManager_Bundles
	{
		UnityEngine.Object LoadFromBundle( string path, Type assetType);
	}
	#endregion
}
