/*
 * Resolves relative paths against Unity's persistent data folder and provides directory helpers on
 * top; FileWrapper resolves every file path through it.
 */
using System.IO;
using UnityEngine;

namespace TaltaTix.IO
{
    public static class DirectoryWrapper
    {
        public static readonly string defaultPath = Application.persistentDataPath;

        public static string GetAbsolutePath(string path)
        {
            if (!Path.IsPathRooted(path))
            {
                // Adds a separator only if the base lacks one: "/data" or "/data/" with
                // "saves/a.txt" both give "/data/saves/a.txt".
                if (defaultPath[defaultPath.Length - 1] == Path.DirectorySeparatorChar || defaultPath[defaultPath.Length - 1] == Path.AltDirectorySeparatorChar)
                    return defaultPath + path;
                else
                    return defaultPath + Path.DirectorySeparatorChar + path;
            }
            return path;
        }

        public static void CreateDirectory(string path)
        {
            // Takes a file path and creates that file's parent directory, not a directory named by
            // the path.
            Directory.CreateDirectory(Path.GetDirectoryName(GetAbsolutePath(path)));
        }

        public static void DeleteDirectory(string path, bool recursive = true)
        {
            if (Directory.Exists(GetAbsolutePath(path)))
                Directory.Delete(GetAbsolutePath(path), recursive);
        }

        public static bool IsExist(string path)
        {
            // Tests the parent directory of the path, while DeleteDirectory tests the path itself.
            return Directory.Exists(Path.GetDirectoryName(GetAbsolutePath(path)));
        }
    }
}
