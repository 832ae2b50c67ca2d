/*
 * Builds a signed S3 browser-based POST upload as a RESTRequest, using AWS Signature Version 4. It
 * fills a policy template from S3Config, base64-encodes it, and derives a signing key from the
 * secret key, date, region and service. It then signs the encoded policy with HMAC-SHA256 and puts
 * the signature, credential and policy into form fields beside the file. Because the returned
 * request is a POST with file data, RESTService writes these fields first and the file part last,
 * as multipart form data. GetShareLink gives the path-style address of an uploaded object.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;

namespace TaltaTix.Backend.S3
{
	public class AWSWebFormBuilder
	{
		public enum ContentType
		{
			HTML, IMAGE
		};

		private const string shareLinkPattern = "https://s3.{0}.amazonaws.com/{1}/{2}";
		private const string service = "s3";
		private const string algorithm = "AWS4-HMAC-SHA256";
		private const string algorithmHmacSHA256 = "HmacSHA256";
		private const string aws4Request = "aws4_request";
		private const string signatureTimeFormat = "yyyyMMdd";
		/// <summary>
		/// The policy's expiration is set this many seconds after the build, so the request has to
		/// be sent soon after it is created.
		/// </summary>
		private const double requestValidForSeconds = 60.0;
		private const string htmlContentType = "text/html";
		private const string imageContentType = "image/jpeg";

		private S3Config config;

		public AWSWebFormBuilder(S3Config config)
        {
			this.config = config;
		}

		public RESTRequest BuildPostUploadRequest(string fileName, byte[] fileData, ContentType type, Action<Response> callback)
        {
			// Both times come from a single UTC reading, so the credential date, x-amz-date and
			// signing key all agree; the trailing Z is therefore correct.
			DateTime fileCreationTime = DateTime.UtcNow;
			DateTime expirationTime = fileCreationTime.AddSeconds(requestValidForSeconds); 
			
			//  Date - Time Format: YYYYMMDD 
			string signatureTime = fileCreationTime.ToString(signatureTimeFormat);
			string expirationDate = GetISO8601StringFormat(expirationTime);
			string fileCreationDate = GetISO8601StringFormat(fileCreationTime);
			// Transform the file creation date from YYYY-MM-DDThh:mm:ssZ to YYYYMMDDThhmmssZ. 
			fileCreationDate = fileCreationDate
				.Replace(" ", string.Empty)
				.Replace("-", string.Empty)
				.Replace(":", string.Empty);

			// Credential scope: access key, day, region, service and terminator, separated by
			// slashes, matching the inputs of GetSignatureKey.
			string credential = string.Format("{0}/{1}/{2}/{3}/{4}", config.AppAccessKeyID, signatureTime, config.Region, service, aws4Request);

			// Placeholders are filled by plain text replacement; the values are not JSON-escaped,
			// so a quote in a config value would break the policy.
			string policyJSON = config.PolicyFile.text;
			policyJSON = policyJSON.Replace("/n", string.Empty);
			policyJSON = policyJSON.Replace("{expiration}", expirationDate);
			policyJSON = policyJSON.Replace("{bucket}", config.BucketName);
			policyJSON = policyJSON.Replace("{acl}", config.Acl);
			policyJSON = policyJSON.Replace("{credential}", credential);
			policyJSON = policyJSON.Replace("{date}", fileCreationDate);

			// The base64 text, not the raw JSON, is both sent as the policy field and signed.
			string encodedPolicyJSON = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(policyJSON));
			//  STEP 2:  Create a signing key
			byte[] signatureKey = GetSignatureKey(config.AppSecretAccessKey, signatureTime, config.Region, service);

			// STEP 3:  Sign the policy
			byte[] hmac = HmacSHA256(encodedPolicyJSON, signatureKey);
			string signature = ByteArrayToHexString(hmac, true);

			Dictionary<string, object> parameters = new Dictionary<string, object>()
			{
				{ S3RequestKey.Key, fileName },
				{ S3RequestKey.Acl, config.Acl },
				{ S3RequestKey.Credential, credential },
				{ S3RequestKey.Algorithm, algorithm },
				{ S3RequestKey.Date, fileCreationDate },
				{ S3RequestKey.Policy, encodedPolicyJSON },
				{ S3RequestKey.Signature, signature },
				{ S3RequestKey.ContentType, GetContentType(type) }
			};

			RESTRequest.FilePostData fileUploadData = new RESTRequest.FilePostData();
			fileUploadData.FileName = fileName;
			fileUploadData.Data = fileData;
			fileUploadData.ContentType = GetContentType(type);

			// No extra headers are passed; the same content type goes into the form field and into
			// the file part's header.
			return new RESTRequest(config.UploadUrl, RestMethod.Post, parameters, fileUploadData, null, callback);
		}

		public Uri GetShareLink(string fileName)
        {
			return new Uri(string.Format(shareLinkPattern, config.Region, config.BucketName, fileName));
		}

		private string GetContentType(ContentType type)
        {
			// An enum value not listed below leaves this empty, which trips the assert and returns
			// an empty content type.
			string contentType = string.Empty;

			switch (type)
            {
				case ContentType.HTML:
					contentType = htmlContentType;
					break;
				case ContentType.IMAGE:
					contentType = imageContentType;
					break;
			}

			Debug.Assert(!string.IsNullOrEmpty(contentType), "Content-type not match");

			return contentType;
		}

		#region Calculate Signature
		/* Create the signing key. */
		private byte[] GetSignatureKey(string key, string dateStamp, string regionName, string serviceName)
		{
			// Each HMAC step keys the next one: the secret prefixed with AWS4 is applied to the
			// date, then the region, then the service, then the terminator.
			byte[] kSecret = Encoding.UTF8.GetBytes(("AWS4" + key).ToCharArray());
			byte[] kDate = HmacSHA256(dateStamp, kSecret);
			byte[] kRegion = HmacSHA256(regionName, kDate);
			byte[] kService = HmacSHA256(serviceName, kRegion);
			byte[] kSigning = HmacSHA256(aws4Request, kService);

			return kSigning;
		}

		/* Hash Message Authentication Code Using Secure Hash Algorithm 256 (HmacSHA256) */
		private byte[] HmacSHA256(string data, byte[] key)
		{
			string algorithm = algorithmHmacSHA256;
			// A new HMAC instance is created for each call, so no key state carries over between
			// the steps of the chain.
			KeyedHashAlgorithm kha = KeyedHashAlgorithm.Create(algorithm);
			kha.Key = key;
		
			return kha.ComputeHash(Encoding.UTF8.GetBytes(data));
		}

		/* Convert Byte Array Into Hexadecimal String */
		private string ByteArrayToHexString(byte[] data, bool lowercase)
		{
			StringBuilder sb = new StringBuilder();  
			for (int i = 0; i < data.Length; i++)
			{  
				// Each byte becomes two hex digits; for example, byte 10 gives "0a" in lowercase,
				// which the signature uses, or "0A" otherwise.
				sb.Append(data[i].ToString(lowercase ? "x2" : "X2", CultureInfo.InvariantCulture));
			}  
			return sb.ToString();
		}

		private string GetISO8601StringFormat(DateTime time)
		{
			// The sortable "s" format gives year-month-day, a T, then hours:minutes:seconds with
			// no offset; the Z is appended here.
			string dateTime = time.ToString("s") + "Z";
			return dateTime;
		}
		#endregion
	}
}
