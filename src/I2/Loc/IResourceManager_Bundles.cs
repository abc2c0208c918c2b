/*
 * Loads an asset of type T, which must be a UnityEngine.Object subtype, from a bundle path.
 */
using UnityEngine;

namespace I2.Loc
{
	public interface IResourceManager_Bundles
	{
		T LoadFromBundle<T>(string path) where T:Object;
	}
}
