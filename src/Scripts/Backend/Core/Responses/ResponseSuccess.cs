/*
 * Successful result of a request: it optionally gzip-decompresses the result text into Raw and
 * deserializes it into a ResponseData of the requested type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Backend
{
	public class ResponseSuccess : Response
	{
		public override MessageType Type { get { return MessageType.ResponseSuccess; } }
		public override bool IsSuccess { get { return true; } }
		public ResponseData ModelData { get; private set; }

		public ResponseSuccess(JToken result, string actionName, long serverTime, bool compression, Type dataType)
		{
			ActionName = actionName;
			ServerTime = serverTime;

			try
			{
				var rawResult = result.ToString();
				// A decompression failure is wrapped and falls to the outer catch, like a model
				// mismatch, where `as` yields null because the type is not a ResponseData.
				if (compression)
				{
					try
					{
						rawResult = CompressionUtils.GZipDecompressAsString(rawResult);
					}
					catch(Exception e)
					{
						throw new Exception("Unable to unzip response", e);
					}
				}

				Raw = rawResult;

				if (dataType != null)
				{
					ModelData = JsonConvert.DeserializeObject(rawResult, dataType) as ResponseData;
					if (ModelData == null)
						throw new Exception("Error parsing response to model data format!");
				}

				StatusCode = 200;
			}
			catch (Exception e)
			{
				// IsSuccess stays fixed at true, so a failed decode shows only as StatusCode 1002
				// with ExceptionMessage; Raw keeps the decompressed text if it was already set.
				ExceptionMessage = e.Message;
				if (string.IsNullOrEmpty(Raw))
					Raw = result.ToString();
				StatusCode = 1002;
			}
		}
	}
}
