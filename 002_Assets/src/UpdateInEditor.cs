using UnityEngine;

[ExecuteInEditMode]
public class UpdateInEditor : MonoBehaviour
{
	protected virtual void OnEnable()
	{
		
	}
	
	protected virtual void OnDisable()
	{
		
	}

	void Update()
	{
		Update2();
	}

	protected virtual void Update2()
	{
		
	}


	protected virtual float GetTime()
	{
	#if UNITY_EDITOR		
			return (float)UnityEditor.EditorApplication.timeSinceStartup;
	#else
			return Time.time;
	#endif

		}

	protected virtual float GetDeltaTime()
	{
		#if UNITY_EDITOR		
			return .01f;
		#else
			return Time.deltaTime;
	#endif

		}



	
}
