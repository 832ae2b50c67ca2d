/*
 * Describes one cache entry. Its ID, UTC expiry and last-modified time are serialized to the
 * metadata JSON; the CacheRawData holding its bytes stays in memory only. SetDuration measures
 * expiry from the current time. Save and Delete go through the CacheManager singleton, and Save
 * deletes the entry instead when it has already expired.
 */
using Newtonsoft.Json;
using System;

namespace TaltaTix.Cache
{
    [Serializable()]
    public class CacheMetadata
    {
        [JsonProperty]
        string id;
        [JsonProperty]
        DateTime expiredTime;
        [JsonProperty]
        DateTime lastModified;

        CacheRawData rawData;
        bool isCacheDataLoaded;

        public CacheMetadata(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Used by Json.NET when reading the metadata file; lastModified is then filled from its
        /// JsonProperty value.
        /// </summary>
        [JsonConstructor]
        public CacheMetadata(string id, DateTime expiredTime)
        {
            this.id = id;
            this.expiredTime = expiredTime;
        }

        [JsonIgnore]
        public string ID
        {
            get => id;
            private set => id = value;
        }

        [JsonIgnore]
        public DateTime ExpiredTime
        {
            get => expiredTime;
            private set => expiredTime = value;
        }

        [JsonIgnore]
        public DateTime LastModified
        {
            get => lastModified;
        }

        [JsonIgnore]
        public CacheRawData RawData
        {
            get => rawData;
            private set => rawData = value;
        }

        [JsonIgnore]
        public bool IsCacheDataLoaded
        {
            get => isCacheDataLoaded;
            private set => isCacheDataLoaded = value;
        }

        [JsonIgnore]
        public bool IsFileDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates empty raw data of type T on first call. Later calls return the existing object,
        /// cast with as, so asking for a different type gives null.
        /// </summary>
        public T GetRawData<T>() where T : CacheRawData, new()
        {
            if (rawData != null)
            {
                return rawData as T;
            }

            rawData = new T() as CacheRawData;
            rawData.SetMetadata(this);
            // modified is false, so an empty new entry is neither dirty nor stamped with a
            // last-modified time.
            rawData.SetData(new byte[] { }, false);
            isCacheDataLoaded = true;
            return rawData as T;
        }

        public void CreateRawDataFromCache<T>(byte[] data) where T : CacheRawData, new()
        {
            rawData = new T() as CacheRawData;
            rawData.SetMetadata(this);
            rawData.SetData(data, false);
            isCacheDataLoaded = true;
            // True only when disk data with content was loaded; CacheManager checks it to decide
            // whether a data file needs deleting.
            IsFileDataLoaded = data != null && data.Length > 0;
        }

        public bool IsValid()
        {
            return !IsExpired();
        }

        public bool IsExpired()
        {
            // The comparison is strict, and an expiry never set stays at DateTime.MinValue and
            // counts as expired.
            return DateTime.UtcNow > expiredTime;
        }

        public void SetDuration(TimeSpan duration)
        {
            // A zero or negative duration leaves the expiry unchanged.
            if (duration.Ticks > 0)
            {
                expiredTime = DateTime.UtcNow + duration;
            }
        }

        public void SetLastModified(DateTime lastModified)
        {
            this.lastModified = lastModified;
        }

        public void UpdateLastModified()
        {
            SetLastModified(DateTime.UtcNow);
        }

        public void Save()
        {
            if (!AutoDelete())
            {
                TaltaTix.Utilities.Singleton<CacheManager>.Instance.Save(this);
                // Marks the bytes as on disk, so a later delete removes the data file.
                IsFileDataLoaded = true;
            }
        }

        public void Delete()
        {
            TaltaTix.Utilities.Singleton<CacheManager>.Instance.Delete(this);
        }

        private bool AutoDelete()
        {
            bool expired = IsExpired();
            if (expired)
            {
                Delete();
            }

            return expired;
        }
    }
}
