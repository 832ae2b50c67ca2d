/*
 * Loads the game data model, preferring an encrypted local copy and downloading when that copy is
 * missing, stale or unreadable. SetupGameData starts one of two paths: with a local data file it
 * raises EncryptionDataWaiting at once, and otherwise it downloads first and raises the event
 * after the response. Authentication answers with EncryptionReady once the player's Key and IV
 * exist. The latest version is then fetched, and either the downloaded data is written encrypted
 * to disk or the local files are decrypted and checked against that version. Success ends in
 * ProcessDone and GameDataAvailable, while request or write failures end in GetDataFailed.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using TaltaTix.AssetBundle;
using TaltaTix.Backend;
using TaltaTix.IO;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.UserAuthentication
{
    public class GameDataService
    {
        /// <summary>
        /// DataPath and VersionPath are passed to FileWrapper as given and hold the encrypted data
        /// and version. DataHashPath is resolved through DirectoryWrapper.GetAbsolutePath and holds
        /// Encryption.CheckSum of the last downloaded raw response, saved without
        /// WriteEncryptedFile.
        /// </summary>
        public const string DataPath    = "LocalGameData/GameData";
        public const string VersionPath = "LocalGameData/GameVersion";
        public const string DataHashPath = "GameDataHash.txt";
        
        public bool IsGameDataAvailable     { get; private set; }
        /// <summary>
        /// Null until GetDataVersion has succeeded.
        /// </summary>
        public string DataVersion => this.latestVersionModel == null ? null : this.latestVersionModel.Version;
        public string DataHash              { get; private set; }
        
        public GameDataContainer DataContainer { get; private set; }
        public BaseGameDataModel Data => this.DataContainer.GenericData;
        
        public event Action     EncryptionDataWaiting;
        public event Action     GameDataAvailable;
        public event Action<string> GetDataFailed;
        
        /// <summary>
        /// The cached server version. Once it has a non-empty Version, GetDataVersion reuses it
        /// instead of asking the server again.
        /// </summary>
        private DataVersionModel latestVersionModel;
        /// <summary>
        /// True once the container holds data from a download or from a successful local parse.
        /// CheckData does nothing while it is false.
        /// </summary>
        private bool    isGameDataLoaded;
        /// <summary>
        /// Raw JSON of the latest download, kept until CheckData writes it encrypted to DataPath
        /// and then cleared.
        /// </summary>
        private string  downloadedRawData;
        
        public GameDataService()
        {
            
        }

        /// <summary>
        /// Called from Authentication.Init. It subscribes to
        /// Authentication.Instance.EncryptionReady, which drives every step after the initial
        /// download.
        /// </summary>
        public void Init(GameDataContainer dataContainer)
        {
            this.DataContainer = dataContainer;
            Authentication.Instance.EncryptionReady += this.OnEncryptionReady;
        }

        /// <summary>
        /// A local copy cannot be read without the player's Key and IV, so this path only signals
        /// the wait. Without a local copy, the download needs no key and starts at once.
        /// </summary>
        public void SetupGameData()
        {
            if (FileWrapper.IsExist(GameDataService.DataPath))
            {
                InvokeWaitingEncryptionData();
            }
            else
            {
                this.DownloadGameData();
            }
        }

        private void OnEncryptionReady()
        {
            // If the container already holds data, that data came from a download and only needs
            // saving. Otherwise the local copy is read now that the key exists.
            this.GetDataVersion((DataVersionModel version) =>
            {
                if (this.DataContainer.GenericData != null)
                {
                    CheckData();
                    return;
                }
                
                ReadAndVerifyLocalData();
            });
        }

        /// <summary>
        /// Keeps the local data only when the decrypted version file equals the server version and
        /// the data file decrypts and parses. Example: a stored version "5" against a server
        /// version "6" deletes the version file and downloads again. A CryptographicException also
        /// leads to a download, including one thrown inside ReadLocalGameData, because that method
        /// catches only IOException.
        /// </summary>
        private void ReadAndVerifyLocalData()
        {
            Debug.Assert(this.latestVersionModel != null, "LatestVersionModel should not be null");
            
            if (!FileWrapper.IsExist(GameDataService.VersionPath))
            {
                DownloadGameData();
                return;
            }

            try
            {
                var fileContent = Encryption.DecryptStringFromBytes(FileWrapper.LoadAsByteArray(GameDataService.VersionPath), Authentication.Instance.PlayerService.Key, Authentication.Instance.PlayerService.IV);
                if (fileContent == this.latestVersionModel.Version && ReadLocalGameData())
                {
                    CheckData();
                }
                else
                {
                    FileWrapper.Delete(GameDataService.VersionPath);
                    DownloadGameData();
                }
            }
            catch (CryptographicException)
            {
                FileWrapper.Delete(GameDataService.VersionPath);
                DownloadGameData();
            }
        }

        private void DownloadGameData()
        {
            // Both old files are removed first, so a previous version file is not left beside data
            // from this download before CheckData writes the new pair.
            if (FileWrapper.IsExist(GameDataService.DataPath))
            {
                FileWrapper.Delete(GameDataService.DataPath);
            }
            if (FileWrapper.IsExist(GameDataService.VersionPath))
            {
                FileWrapper.Delete(GameDataService.VersionPath);
            }
            
            var platform = "android";
            // Cleared while the request is in flight, so CheckData waits for this response.
            this.isGameDataLoaded = false;
            var request = new GetGameData(this.DataContainer.ModelType,
                                            platform,
                                            (Response response) =>
                                            {
                                                if (!response.IsSuccess)
                                                {
                                                    OnError(response.ExceptionMessage);
                                                }
                                                else
                                                {
                                                    var responseSuccess = (ResponseSuccess)response;

                                                    this.DataContainer.SetData(responseSuccess.ModelData);
                                                    this.isGameDataLoaded = true;
                                                    this.downloadedRawData = response.Raw;

                                                    // The model is already set, but saving it needs the
                                                    // player's Key and IV, so the same wait as the local
                                                    // path is raised. The checksum of the raw text is
                                                    // then saved for ProcessDone to read.
                                                    InvokeWaitingEncryptionData();          
                                                    FileWrapper.Save(DirectoryWrapper.GetAbsolutePath(DataHashPath), Encryption.CheckSum(response.Raw));
                                                }
                                            });
            
            BackendService.Instance.SendRequest(request);
        }

        /// <summary>
        /// Asks the server for the data version unless a cached one exists. On failure the callback
        /// is not called, and GetDataFailed is raised instead.
        /// </summary>
        private void GetDataVersion(Action<DataVersionModel> callback)
        {
            if (this.latestVersionModel != null && !string.IsNullOrEmpty(this.latestVersionModel.Version))
            {
                callback?.Invoke(this.latestVersionModel);
                return;
            }
            
            var request = new GetDataVersion((Response response) =>
            {
                if (!response.IsSuccess)
                {
                    OnError(response.ExceptionMessage);
                }
                else
                {
                    var responseSuccess = (ResponseSuccess)response;
                    this.latestVersionModel   = responseSuccess.ModelData as DataVersionModel;
                    callback?.Invoke(this.latestVersionModel);
                }
            });
            
            BackendService.Instance.SendRequest(request);
        }

        /// <summary>
        /// Decrypts DataPath with the player's Key and IV and parses the result into the container.
        /// An empty result, JSON that fails to parse, or an IOException all return false; a
        /// CryptographicException is not caught here.
        /// </summary>
        private bool ReadLocalGameData()
        {
            try
            {
                var cipherText = FileWrapper.LoadAsByteArray(GameDataService.DataPath);
                var fileContent = Encryption.DecryptStringFromBytes(cipherText, Authentication.Instance.PlayerService.Key, Authentication.Instance.PlayerService.IV);
                if (!string.IsNullOrEmpty(fileContent) && this.DataContainer.Parse(fileContent))
                {
                    isGameDataLoaded = true;
                    return true;
                }
            
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            
        }

        /// <summary>
        /// Encrypts with the same Key and IV that reading uses. An IOException is reported through
        /// GetDataFailed before returning false, so callers only need to stop.
        /// </summary>
        private bool WriteEncryptedFile(string path, string data)
        {
            try
            {
                var cipherText = Encryption.EncryptStringToBytes(data, Authentication.Instance.PlayerService.Key, Authentication.Instance.PlayerService.IV);
                FileWrapper.Save(path, cipherText);
                return true;
            }
            catch (IOException e)
            {
                OnError(e.Message);
                return false;
            }
        }

        private void InvokeWaitingEncryptionData()
        {
            this.EncryptionDataWaiting?.Invoke();
        }
        
        /// <summary>
        /// Files are written only after a fresh download, which is recognised by a missing version
        /// file together with retained raw text; after a local read nothing is written. The version
        /// is written first and the data second. A failed write returns here without ProcessDone,
        /// because the error has already been reported.
        /// </summary>
        private void CheckData()
        {
            if (this.isGameDataLoaded && !string.IsNullOrEmpty(this.latestVersionModel.Version))
            {
                if (!FileWrapper.IsExist(VersionPath) && !string.IsNullOrEmpty(this.downloadedRawData))
                {
                    if (!WriteEncryptedFile(VersionPath, this.latestVersionModel.Version))
                    {
                        return;
                    }

                    if (!WriteEncryptedFile(DataPath, this.downloadedRawData))
                    {
                        return;
                    }
                    
                    downloadedRawData = null;
                }

                ProcessDone();
            }
        }

        /// <summary>
        /// If the hash file is absent, DataHash keeps whatever it held before, which is null on the
        /// first run.
        /// </summary>
        private void ProcessDone()
        {
            var hashPath = DirectoryWrapper.GetAbsolutePath(DataHashPath);
            if (FileWrapper.IsExist(hashPath))
            {
                this.DataHash = FileWrapper.LoadAsString(hashPath);
            }
            
            this.IsGameDataAvailable = true;
            this.GameDataAvailable?.Invoke();
        }

        private void OnError(string errorMessage)
        {
            this.GetDataFailed?.Invoke(errorMessage);
        }
    }
}
