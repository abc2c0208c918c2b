/*
 * Loads a scene by name through Unity's SceneManager, from a shared instance.
 */
using UnityEngine.SceneManagement;

namespace Torrobex.Game
{
    public class SceneMgr
    {
        public static readonly SceneMgr Instance = new SceneMgr ();

        public void Load (string sceneName)
        {
            SceneManager.LoadScene (sceneName);
        }
    }
}
