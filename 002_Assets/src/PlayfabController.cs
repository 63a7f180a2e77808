/*
 * Checks a PlayFab cloud script result for errors and, if there are none, uses reflection to pass
 * the function's return value to a public method with the same name on this component. Failed API
 * calls go to the PlayfabManager singleton. ReturnedDataTest checks that fetched user or title
 * data holds every expected key.
 */
using UnityEngine;
public class PlayfabController : UnityEngine.MonoBehaviour
{
 public PlayfabController()
 {
  
 }
 internal void CloudScriptOkResponseTest(PlayFab.ClientModels.ExecuteCloudScriptResult result)
 {
  // The top-level error and every log line at level "Error" are reported first, and any one of
  // them stops the result from being dispatched.
  bool hadError = false;
  if(result.Error != null) 
  {
  Debug.LogErrorFormat("Playfab: Error {0} -- \"{1}\"\n\nError STACKTRACE:\n{2}", result.Error.Error, result.Error.Message, result.Error.StackTrace);
  hadError = true;
  
  
  }
  if(result.Logs != null && result.Logs.Count > 0) 
  {
  foreach(PlayFab.ClientModels.LogStatement entry in result.Logs)
  {
  if(entry.Level != "Error") 
  {
  continue;
  
  }
  Debug.LogErrorFormat("Playfab: Error log with message: {0}", entry.Message);
  hadError = true;
  }
  
  }
  if(!hadError) 
  {
  // Passing this makes HandleResult search the runtime type, so public handlers declared on a
  // subclass are also found.
  object FunctionRS = this;
  this.HandleResult<object>(FunctionRS, result);
  
  return;
  
  }
  
 }
 public virtual void HandleResult<T>(T checker, PlayFab.ClientModels.ExecuteCloudScriptResult result)
 {
  System.Type type = checker.GetType();
  // Type.GetMethod by name finds only public methods and throws if the name is overloaded, so each
  // cloud script function needs exactly one public handler of that name.
  System.Reflection.MethodInfo method = type.GetMethod(result.FunctionName);
  if(method == null) 
  {
  Debug.LogError("Cannot find suitable method in Playfab ResultChecker! " + result.FunctionName);
  return;
  
  }
  System.Reflection.ParameterInfo[] param = method.GetParameters();
  if(param.Length != 1) 
  {
  Debug.LogErrorFormat("PlayFabResultChecker: method \'{0}\' has an incorrect signature (has {1} parameters, should have 1 parameter of type \'object\')", result.FunctionName, param.Length);
  return;
  
  }
  // The handler receives FunctionResult as it came back, with no conversion.
  method.Invoke(checker, new object[] {
      result.FunctionResult
  });
  
 }
 public void OnApiError(PlayFab.PlayFabError error)
 {
  DorlaVia.Utils.Singleton<DorlaVia.Server.Playfab.PlayfabManager>.Instance.OnApiError(error);
  
 }
 public bool ReturnedDataTest(System.Type type, object returned, string[] identifiers)
 {
  // A null result fails for any type, while a non-null result of any other type passes. An empty
  // identifiers array passes whenever Data exists.
  if(returned != null) 
  {
  if(type == typeof (PlayFab.ClientModels.GetUserDataResult)) 
  {
  PlayFab.ClientModels.GetUserDataResult result = (PlayFab.ClientModels.GetUserDataResult)returned;
  if(result.Data != null) 
  {
  for(int i = 0; i < identifiers.Length; i++)
  {
  if(!result.Data.ContainsKey(identifiers[(i)])) 
  {
  Debug.LogError("Getting user data from server failed, no key: " + identifiers[(i)]);
  
  return false;
  
  
  }
  }
  }
  else
  {
  
  Debug.LogError("Getting user data from server failed (data is empty)");
  
  return false;
  
  
  }
  }
  if(type == typeof (PlayFab.ClientModels.GetTitleDataResult)) 
  {
  PlayFab.ClientModels.GetTitleDataResult result = (PlayFab.ClientModels.GetTitleDataResult)returned;
  if(result.Data != null) 
  {
  for(int i = 0; i < identifiers.Length; i++)
  {
  if(!result.Data.ContainsKey(identifiers[(i)])) 
  {
  Debug.LogError("Getting title data from server failed, no key: " + identifiers[(i)]);
  
  return false;
  
  
  }
  }
  }
  else
  {
  
  Debug.LogError("Getting title data from server failed (data is empty)");
  
  return false;
  
  
  }
  }
  }
  else
  {
  
  Debug.LogError("Getting user/title data from server failed (result is empty)");
  
  return false;
  }
  
  return true;
 }
}
