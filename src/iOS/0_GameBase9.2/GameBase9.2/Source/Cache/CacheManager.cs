/*
 * Singleton for a persistent key-value cache. It keeps a dictionary of CacheMetadata by ID, stores
 * it as JSON at Cache/Metadata.json, and writes each entry's bytes to a file at Cache/ followed by
 * the id. Construction loads the metadata, drops expired entries, and starts an empty store if the
 * file is missing or unreadable. Get returns a typed CacheRawData, either reading its bytes from
 * disk on first use or creating a new in-memory entry. Callers change data through SetData and
 * persist it with Save, which writes only dirty bytes and then rewrites the metadata file. Expired
 * entries are removed in CleanUp and whenever a save finds them expired.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TaltaTix.IO;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Cache
{
    public class CacheManager : TaltaTix.Utilities.Singleton<CacheManager>
    {
        private const string cacheDirectoryPrefix = "Cache/";
        private const string cacheManagerMetadataPath = cacheDirectoryPrefix + "Metadata.json";

        private JsonSerializerSettings jsonSerializerSettings;
        private Dictionary<string, CacheMetadata> cacheDB;
        /// <summary>
        /// Lifetime for new entries when Get is given no duration: one hour, zero minutes, zero
        /// seconds.
        /// </summary>
        private readonly TimeSpan defaultCacheDuration = new TimeSpan(1, 0, 0);

        public CacheManager()
        {
            jsonSerializerSettings = new JsonSerializerSettings();
            // Dates are stored as UTC ISO strings, so expiry times read back compare correctly
            // with DateTime.UtcNow.
            jsonSerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
            jsonSerializerSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
            LoadDB();
        }

        /// <summary>
        /// The duration applies only when the entry is created; an existing entry keeps its stored
        /// expiry.
        /// </summary>
        public T Get<T>(string id, TimeSpan? duration = null) where T : CacheRawData, new()
        {
            CacheMetadata metadata = null;
            if (IsExists(id))
            {
                metadata = cacheDB[id];
                // Bytes are read from disk once per entry; later calls reuse the loaded raw data.
                // If T differs from the type first loaded, GetRawData's as-cast returns null.
                if (!metadata.IsCacheDataLoaded)
                {
                    byte[] rawData = LoadRawDataFromFile(id);
                    metadata.CreateRawDataFromCache<T>(rawData);
                }
            }
            else
            {
                metadata = new CacheMetadata(id);
                // The new entry exists only in memory until something saves the metadata.
                cacheDB[id] = metadata;

                if (!duration.HasValue)
                {
                    duration = defaultCacheDuration;
                }

                // SetDuration ignores a zero or negative duration. The expiry then stays at
                // DateTime.MinValue, so the entry counts as expired at once.
                metadata.SetDuration(duration.Value);
            }

            return metadata.GetRawData<T>();
        }

        public bool IsExists(string id)
        {
            return cacheDB.ContainsKey(id);
        }

        public void Delete(CacheMetadata metadata)
        {
            DeleteWithoutMetadataSave(metadata.ID);
            SaveMetadata();
        }

        public void Save(CacheMetadata cacheMetadata)
        {
            // TryGetData returns false on an expired entry and deletes it as well, in which case
            // nothing is written.
            if (cacheMetadata.RawData.TryGetData(out byte[] cacheBytes))
            {
                cacheDB[cacheMetadata.ID] = cacheMetadata;
                SaveRawData(cacheMetadata.ID, cacheBytes);
                cacheMetadata.RawData.ResetDirty();
                SaveMetadata();
            }
        }

        /// <summary>
        /// Null and non-dirty items are skipped. The metadata file is rewritten once at the end,
        /// even when no data was written.
        /// </summary>
        public void Save(IEnumerable<CacheRawData> cacheRawData)
        {
            foreach (CacheRawData rawData in cacheRawData)
            {
                if (rawData != null && rawData.IsDirty && rawData.TryGetData(out byte[] cacheBytes))
                {
                    cacheDB[rawData.Metadata.ID] = rawData.Metadata;
                    SaveRawData(rawData.Metadata.ID, cacheBytes);
                    rawData.ResetDirty();
                }
            }

            SaveMetadata();
        }

        public void SetDuration(string id, TimeSpan duration)
        {
            // Unknown ids and non-positive durations are ignored. The new expiry stays in memory
            // until the next metadata save.
            if (IsExists(id) && duration.Ticks > 0)
            {
                cacheDB[id].SetDuration(duration);
            }
        }

        public void CleanUp()
        {
            // Ids are collected first because removing keys while enumerating cacheDB.Values would
            // throw.
            List<string> removeID = new List<string>();

            foreach (CacheMetadata metadata in cacheDB.Values)
            {
                if (metadata.IsExpired())
                {
                    removeID.Add(metadata.ID);
                }
            }

            if (removeID.Count > 0)
            {
                foreach (string id in removeID)
                {
                    DeleteWithoutMetadataSave(id);
                }

                SaveMetadata();
            }
        }

        public void RemoveAll()
        {
            // The metadata file lives in the deleted directory, so LoadDB finds nothing and writes
            // a fresh empty store.
            DirectoryWrapper.DeleteDirectory(cacheDirectoryPrefix, true);
            LoadDB();
        }

        private void SaveMetadata()
        {
            FileWrapper.Save(cacheManagerMetadataPath, JsonConvert.SerializeObject(cacheDB, jsonSerializerSettings));
        }

        private void SaveRawData(string id, byte[] cacheBytes)
        {
            // Bytes are written only when the entry's raw data is dirty.
            if (cacheDB[id].RawData.IsDirty)
            {
                FileWrapper.Save(GetDataPathFromID(id), cacheBytes);
            }
        }

        private void DeleteWithoutMetadataSave(string id)
        {
            if (!cacheDB.TryGetValue(id, out CacheMetadata metadata))
            {
                return;
            }
            cacheDB.Remove(id);

            // The file is deleted when it was loaded with content or still exists on disk.
            if (metadata.IsFileDataLoaded || FileWrapper.IsExist(GetDataPathFromID(id)))
            {
                FileWrapper.Delete(GetDataPathFromID(id));
            }
        }

        private string GetDataPathFromID(string id)
        {
            return cacheDirectoryPrefix + id;
        }

        private void LoadDB()
        {
            // When the metadata is missing, an empty store is created and written out straight
            // away.
            if (!DirectoryWrapper.IsExist(cacheManagerMetadataPath) || !FileWrapper.IsExist(cacheManagerMetadataPath))
            {
                CreateNewDB();
            }
            else
            {
                // Any failure to read or parse the metadata wipes the whole cache directory, data
                // files included, before starting over.
                try
                {
                    string dbString = FileWrapper.LoadAsString(cacheManagerMetadataPath);
                    cacheDB = JsonConvert.DeserializeObject<Dictionary<string, CacheMetadata>>(dbString, jsonSerializerSettings);
                    // Expired entries are dropped while loading; if any are found, their files are
                    // deleted and the metadata is saved back.
                    CleanUp();
                }
                catch (Exception)
                {
                    DirectoryWrapper.DeleteDirectory(cacheDirectoryPrefix, true);
                    CreateNewDB();
                }
            }
        }

        private void CreateNewDB()
        {
            cacheDB = new Dictionary<string, CacheMetadata>();
            SaveMetadata();
        }

        /// <summary>
        /// A missing or unreadable file gives an empty array, so the entry starts with no data
        /// instead of throwing.
        /// </summary>
        private byte[] LoadRawDataFromFile(string id)
        {
            if (!FileWrapper.IsExist(GetDataPathFromID(id)))
            {
                return new byte[0];
            }

            try
            {
                byte[] bytes = FileWrapper.LoadAsByteArray(GetDataPathFromID(id));
                return bytes;
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }
    }
}
