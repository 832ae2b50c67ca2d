using UnityEngine;

namespace TaltaTix.Backend.S3
{
	/// <summary>
	/// Form field names for an S3 POST upload; the builder fills each one except File, because the
	/// multipart writer names the file part itself.
	/// </summary>
	public class S3RequestKey
	{
		public const string Key = "key";
		public const string Acl = "acl";
		public const string Credential = "x-amz-credential";
		public const string Algorithm = "x-amz-algorithm";
		public const string Date = "x-amz-date";
		public const string Policy = "policy";
		public const string Signature = "x-amz-signature";
		public const string ContentType = "Content-Type";
		public const string File = "file";
	}
}
