/*
 * Keeps downloaded cutscene videos on disk, keyed by video URL, and records each one's file path
 * and last-modified time in a JSON metadata file. The constructor loads that map once. SaveFile
 * and DeleteFile change the map and rewrite the metadata file right after each change, so the map
 * and the disk stay in step. GetInfo treats an entry whose file is gone as absent, so SaveFile
 * then writes a fresh entry.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.IO;

namespace TaltaTix.Hope.Cutscene
{
    public class CutsceneVideosCache
    {
        public class CacheInfo
        {
            public string FilePath;
            public DateTime LastModified;
        }

        private const string cachePath = "CutsceneVideo";
        private const string metadataFilePath = cachePath + "/metadata";

        private Dictionary<string, CacheInfo> videoCacheInfoMap;

        public CutsceneVideosCache()
        {
            LoadMetadata();
        }

        public IEnumerable<string> GetCachedURLs()
        {
            return videoCacheInfoMap.Keys;
        }

        public void SaveFile(string videoURL, byte[] data, DateTime lastModified)
        {
            var cacheInfo = GetInfo(videoURL);
            if (cacheInfo == null)
            {
                cacheInfo = new CacheInfo();
                // The file name is the URL percent-escaped by Uri.EscapeDataString, so slashes
                // become %2F and every video lands flat in the cache folder; for example "a/b.mp4"
                // is stored as "a%2Fb.mp4".
                cacheInfo.FilePath = System.IO.Path.Combine(cachePath, GetFilename(videoURL));
                videoCacheInfoMap[videoURL] = cacheInfo;
            }

            FileWrapper.Save(cacheInfo.FilePath, data);
            cacheInfo.LastModified = lastModified;
            SaveMetadata();
        }

        public void DeleteFile(string videoURL)
        {
            var cacheInfo = GetInfo(videoURL);
            if (cacheInfo != null)
            {
                FileWrapper.Delete(cacheInfo.FilePath);
                videoCacheInfoMap.Remove(videoURL);
                SaveMetadata();
            }
        }

        public CacheInfo GetInfo(string videoURL)
        {
            CacheInfo cacheInfo;
            // An entry whose file no longer exists returns null but stays in the map, so SaveFile
            // and the download manager both treat that video as not cached.
            if (videoCacheInfoMap.TryGetValue(videoURL, out cacheInfo) && !FileWrapper.IsExist(cacheInfo.FilePath))
            {
                cacheInfo = null;
            }

            return cacheInfo;
        }

        private string GetFilename(string videoURL)
        {
            return Uri.EscapeDataString(videoURL);
        }

        private void LoadMetadata()
        {
            if (FileWrapper.IsExist(metadataFilePath))
            {
                var encodedMetadata = FileWrapper.LoadAsString(metadataFilePath);
                videoCacheInfoMap = JsonConvert.DeserializeObject<Dictionary<string, CacheInfo>>(encodedMetadata);
            }
            else
            {
                videoCacheInfoMap = new Dictionary<string, CacheInfo>();
            }
        }

        private void SaveMetadata()
        {
            var encodedMetadata = JsonConvert.SerializeObject(videoCacheInfoMap);
            FileWrapper.Save(metadataFilePath, encodedMetadata);
        }
    }
}
