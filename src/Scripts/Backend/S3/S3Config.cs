/*
 * Asset holding the upload URL, policy template, bucket, access keys, ACL and region used to sign
 * S3 uploads.
 */
using UnityEngine;

namespace TaltaTix.Backend.S3
{
	public class S3Config : ScriptableObject
	{
		public string UploadUrl;
		public TextAsset PolicyFile;

		public string BucketName;

		public string AppAccessKeyID;
		public string AppSecretAccessKey;
		public string Acl;
		public string Region;
	}
}
