/*
 * Stores each profile as text in a file named after the profile with ".json" added, under
 * Application.persistentDataPath. Saving creates the folder first, and loading a profile that has
 * no file gives "{}".
 */
using System.IO;
using UnityEngine;

namespace Torrobex.Game
{
    public static class SaveMgr
    {
        static string GetPath (string profile)
        {
            return Path.Combine (Application.persistentDataPath, profile + ".json");
        }

        public static void Save (string data, string profile)
        {
            Directory.CreateDirectory (Application.persistentDataPath);
            File.WriteAllText (GetPath (profile), data);
        }

        public static string Load (string profile)
        {
            string path = GetPath (profile);
            return File.Exists (path) ? File.ReadAllText (path) : "{}";
        }
    }
}
