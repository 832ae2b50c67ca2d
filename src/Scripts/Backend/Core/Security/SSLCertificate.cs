using System.Security.Cryptography.X509Certificates;

using TaltaTix.IO;

using UnityEngine;

namespace TaltaTix.Backend
{
	public class SSLCertificate
    {
		readonly private X509Certificate2Collection certificateCollection = new X509Certificate2Collection();
		public X509Certificate2Collection Certificates
        {
			get { return certificateCollection; }
        }

		public void LoadPFXFromFileSystem(string fileName, string password)
		{
			byte[] pfxData = FileWrapper.LoadAsByteArray(fileName);
			LoadPFXData(pfxData, password);
		}

		public void LoadPFXFromResources(string resourcesPath, string password)
        {
			TextAsset pfxData = Resources.Load(resourcesPath) as TextAsset;
			Debug.Assert(pfxData != null, "Resources path is not valid!");

			LoadPFXData(pfxData.bytes, password);
		}

		public void LoadPFXData(byte[] pfxData, string password)
		{
#if UNITY_WEBGL && !UNITY_EDITOR
			Debug.LogWarning("WebGL can't authenticate ssl certificates, skipping!");
			return;
#endif
			certificateCollection.Add(new X509Certificate2(pfxData, password));
		}
	}
}
