/*
 * CacheRawData holds one entry's bytes, a dirty flag and its owning CacheMetadata. TextCacheData
 * and TextureCacheData read and write those bytes as UTF-8 text or a PNG texture. Reads go through
 * TryGetData, which deletes the entry once it has expired. Writes go through SetData, which stamps
 * the last-modified time and marks the data dirty for CacheManager to persist.
 */
using System.Text;
using UnityEngine;

namespace TaltaTix.Cache
{
    public class CacheRawData
    {
        protected CacheMetadata metadata;

        byte[] data;
        bool isDirty;

        public CacheRawData()
        { }

        public bool IsDirty
        {
            get => isDirty;
            protected set => isDirty = value;
        }

        public CacheMetadata Metadata
        {
            get => metadata;
        }

        public void SetMetadata(CacheMetadata metadata)
        {
            this.metadata = metadata;
        }

        /// <summary>
        /// SetMetadata must run first, because a modified write dereferences Metadata. Loads from
        /// disk pass false, so they are not marked dirty.
        /// </summary>
        public CacheRawData SetData(byte[] data, bool modified = true)
        {
            this.data = data;

            if (modified)
            {
                Metadata.UpdateLastModified();
                isDirty = true;
            }


            return this;
        }

        public bool TryGetData(out byte[] cacheBytes)
        {
            if (metadata.IsValid())
            {
                cacheBytes = data;
                return true;
            }
            else
            {
                // An expired entry is removed from the cache and its file is deleted, so later
                // reads also find nothing.
                metadata.Delete();
                cacheBytes = null;
                return false;
            }
        }

        public void Save()
        {
            metadata.Save();
        }

        public void ResetDirty()
        {
            isDirty = false;
        }
    }

    public class TextCacheData : CacheRawData
    {
        public TextCacheData()
        { }

        public string GetText(string defaultText = "")
        {
            // Empty data also falls back to the default, for example on a freshly created entry.
            if (TryGetData(out byte[] data) && data.Length > 0)
            {
                return Encoding.UTF8.GetString(data);
            }
            else
            {
                return defaultText;
            }
        }

        public TextCacheData SetText(string text)
        {
            SetData(Encoding.UTF8.GetBytes(text));
            return this;
        }
    }

    public class TextureCacheData : CacheRawData
    {
        public TextureCacheData()
        { }

        public Texture2D GetTexture(Texture2D defaultTexture = null)
        {
            Texture2D result = defaultTexture;

            if (TryGetData(out byte[] data) && data.Length > 0)
            {
                // The 0x0 size is only a placeholder; LoadImage resizes the texture to the decoded
                // image. On failure the default texture is returned.
                Texture2D texture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
                if (texture.LoadImage(data))
                {
                    result = texture;
                }

            }

            return result;
        }

        public TextureCacheData SetTextureData(Texture2D texture)
        {
            // Encodes to PNG, so the stored bytes load back through GetTexture.
            SetData(texture.EncodeToPNG());

            return this;
        }
    }
}
