/*
 * Lets code without a MonoBehaviour of its own run coroutines: Start goes through pInstance, which
 * builds a hidden host object the first time it is needed.
 */
using UnityEngine;
using System.Collections;

namespace I2
{	
	public class CoroutineManager : MonoBehaviour
	{
		static CoroutineManager mInstance;
		
		public static CoroutineManager pInstance
		{
			get 
			{
				if (mInstance == null)
				{		
					GameObject	lObj = new GameObject("_Coroutiner");
					lObj.hideFlags = HideFlags.HideAndDontSave;
					mInstance = lObj.AddComponent<CoroutineManager>();
					// The host survives scene loads only in play mode.
					if (Application.isPlaying) DontDestroyOnLoad(lObj);
				}				
				return mInstance;
			}
		}
		
		public static Coroutine Start(IEnumerator coroutine)
		{
			return pInstance.StartCoroutine(coroutine);
		}
	}
}
