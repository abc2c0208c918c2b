/*
 * Asset loaded from Resources that lists the Resources paths of all UI prefabs and caches each
 * prefab once it is loaded. A loading screen can preload every entry with LoadAsyncCR. GetUI,
 * which UIMgr uses to find a prefab by name, searches the cache first and otherwise loads the
 * matching path on demand.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Torrobex.Game
{
    public class UIListConfig : ScriptableObject
    {
        public delegate void OnLoadCallback (string path);

        static UIListConfig instance;

        /// <summary>
        /// Cache of loaded prefabs; a private field without SerializeField, so Unity does not save
        /// it with the asset.
        /// </summary>
        List<GameObject> set = new List<GameObject> ();

        [ResourcePath (typeof (GameObject))]
        public List<string> paths = new List<string> ();

        public static UIListConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load ("UIList") as UIListConfig;
                }
                return instance;
            }
        }

        /// <summary>
        /// Loads the paths one at a time, yielding once per path; cb runs after every path whether
        /// or not it loaded, so it can drive a progress count.
        /// </summary>
        public IEnumerator LoadAsyncCR (OnLoadCallback cb = null)
        {
            set.Clear ();

            foreach (var p in paths)
            {
                ResourceRequest req = Resources.LoadAsync (p);
                yield return req;

                // An asset that is not a GameObject is stored as null, and GetUI skips it.
                if (req.asset != null)
                {
                    GameObject g = req.asset as GameObject;
                    set.Add (g);
                }

                if (cb != null)
                {
                    cb (p);
                }
            }
        }

        public static GameObject GetUI (string name)
        {
            if (Instance == null)
            {
                return null;
            }

            foreach (var g in instance.set)
            {
                if (g == null)
                {
                    continue;
                }
                if (Util.StringCompare (g.name, name, false) != 0)
                {
                    continue;
                }

                return g;
            }
            // Fallback: matches the last path segment, so "UI/Main/UIShop" matches "UIShop", then
            // loads that path synchronously and caches the result; the first matching path ends
            // the search even when its load fails.
            foreach (var path in instance.paths)
            {
                string assetName = Path.GetFileName (path);
                if (Util.StringCompare (assetName, name, false) != 0)
                {
                    continue;
                }

                GameObject g = Resources.Load<GameObject> (path);
                if (g != null)
                {
                    instance.set.Add (g);
                }
                return g;
            }
            return null;
        }
    }
}
