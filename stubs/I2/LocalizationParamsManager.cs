// Stand-in for I2 Localization's LocalizationParamsManager (I2.Loc): named values for the {[NAME]}
// parameters of a translation. A local manager serves the Localize on its own GameObject; a global
// one (registered while enabled) serves every translation.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Keeps parameter values and re-localizes the Localize beside it when one changes.
    /// </summary>
    public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
    {
        [Serializable]
        public struct ParamValue
        {
            public string Name;
            public string Value;
        }

        public List<ParamValue> _Params = new List<ParamValue>();

        public bool _IsGlobalManager = false;

        private void OnEnable()
        {
            if (_IsGlobalManager && !LocalizationManager.ParamManagers.Contains(this))
            {
                LocalizationManager.ParamManagers.Add(this);
                LocalizationManager.LocalizeAll(true);
            }
        }

        private void OnDisable()
        {
            LocalizationManager.ParamManagers.Remove(this);
        }

        /// <summary>Null when the parameter is not set here.</summary>
        public string GetParameterValue(string ParamName)
        {
            foreach (var param in _Params)
            {
                if (param.Name == ParamName)
                {
                    return param.Value;
                }
            }
            return null;
        }

        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            bool found = false;
            for (int i = 0; i < _Params.Count; i++)
            {
                if (_Params[i].Name == ParamName)
                {
                    var param = _Params[i];
                    param.Value = ParamValue;
                    _Params[i] = param;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                _Params.Add(new ParamValue { Name = ParamName, Value = ParamValue });
            }
            if (localize)
            {
                OnLocalize();
            }
        }

        public void OnLocalize()
        {
            var localize = GetComponent<Localize>();
            if (localize != null)
            {
                localize.OnLocalize(true);
            }
        }
    }
}
