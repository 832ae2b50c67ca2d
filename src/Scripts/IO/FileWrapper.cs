/*
 * File read, write and delete helpers that resolve relative paths under the persistent data
 * folder; writes also create the parent directory.
 */
using System.IO;
using UnityEngine;

namespace TaltaTix.IO
{
    public static class FileWrapper
    {
        public static void Save(string path, string contents)
        {
            path = DirectoryWrapper.GetAbsolutePath(path);
            // The path is already absolute here, so GetAbsolutePath returns it unchanged. Creating
            // the parent first lets a save go into a new subfolder, and an existing file is
            // overwritten.
            DirectoryWrapper.CreateDirectory(path);
            File.WriteAllText(path, contents);
        }

        public static void Save(string path, byte[] rawData)
        {
            path = DirectoryWrapper.GetAbsolutePath(path);
            DirectoryWrapper.CreateDirectory(path);
            File.WriteAllBytes(path, rawData);
        }

        public static string LoadAsString(string path)
        {
            return File.ReadAllText(DirectoryWrapper.GetAbsolutePath(path));
        }

        public static byte[] LoadAsByteArray(string path)
        {
            return File.ReadAllBytes(DirectoryWrapper.GetAbsolutePath(path));
        }

        public static bool IsExist(string path)
        {
            return File.Exists(DirectoryWrapper.GetAbsolutePath(path));
        }

        public static void Delete(string path)
        {
            File.Delete(DirectoryWrapper.GetAbsolutePath(path));
        }
    }
}
