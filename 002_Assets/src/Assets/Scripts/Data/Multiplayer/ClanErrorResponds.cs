using System;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace Assets.Scripts.Data.Multiplayer
{
    /// <summary>
    /// The outcome that a clan cloud script answers with: Code 0 is success, any other code names
    /// the failure (102 already in a clan, 107 clan full, 108 network, 113 not enough crowns…).
    /// It is read from the whole script result (a failed script has no answer), from its function
    /// result (the "errorcode" and "message" fields; no "errorcode" means success) or from the
    /// error code value itself.
    /// </summary>
    public class ClanErrorResponds
    {
        /// <summary>
        /// The code given when there is no answer to read (a failed script, an empty result).
        /// </summary>
        private const int NoAnswer = -1;

        public int Code;
        public string Message;

        public static ClanErrorResponds ParseResponds(object responds)
        {
            ClanErrorResponds parsed = new ClanErrorResponds();

            ExecuteCloudScriptResult scriptResult = responds as ExecuteCloudScriptResult;
            if (scriptResult != null)
            {
                if (scriptResult.Error != null)
                {
                    parsed.Code = NoAnswer;
                    parsed.Message = scriptResult.Error.Message;
                    return parsed;
                }
                responds = scriptResult.FunctionResult;
            }

            if (responds == null)
            {
                parsed.Code = NoAnswer;
                parsed.Message = "No answer";
                return parsed;
            }

            JsonObject jsonObject = responds as JsonObject;
            if (jsonObject != null)
            {
                object value;
                if (jsonObject.TryGetValue("errorcode", out value) && value != null)
                {
                    parsed.Code = Convert.ToInt32(value);
                }
                if (jsonObject.TryGetValue("message", out value) && value != null)
                {
                    parsed.Message = Convert.ToString(value);
                }
                return parsed;
            }

            // Any other answer is the error code itself, or (a list…) an answer without one.
            int code = 0;
            if (responds is string)
            {
                if (!int.TryParse((string) responds, out code))
                {
                    code = NoAnswer;
                }
            }
            else if (responds is IConvertible)
            {
                code = Convert.ToInt32(responds);
            }
            parsed.Code = code;
            return parsed;
        }
    }
}
