/*
 * Turns a raw JSON text message into a typed Response. Until the welcome message has arrived, each
 * message is read as a ResponseInfo. After that, messages carrying an action become ServerEvents,
 * keep-alive or request results, or errors. Messages without an action are checked for a
 * disconnect status and, on the chat connection, handed to chat parsing. Any exception on the way,
 * including a failed model deserialization inside a ServerEvent, becomes a custom error with
 * status 1002 and the original text as Raw, so callers receive a Response instead of an exception.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Backend
{
	public class ResponseParser
    {
        private const string disconnectActionSignature = "disconnect";
		private const string okStatus = "OK";
		private const string chatMessageEvent = "CHAT_MESSAGE";

		public static Response ParseResponse(ConnectionType connectionType, bool compression, string message, Request request, bool hasWelcomeMessage, Dictionary<string, Type> eventsDataTypes)
        {
            // The caller tracks whether the welcome has been seen; while it has not, the message
            // is parsed only as a welcome.
            if (!hasWelcomeMessage)
                return ParseWelcomeMessage(message);
            
            return ParseGameResponse(connectionType, compression, message, request, eventsDataTypes);
        }

        private static Response ParseWelcomeMessage(string message)
        {
            try
            {
                return new ResponseInfo(JObject.Parse(message));
            }
            catch (Exception e)
            {
				return ResponseError.CreateCustomError(1002, e.Message, message);
            }
        }

        public static Response ParseGameResponse(ConnectionType connectionType, bool compression, string message, Request request, Dictionary<string, Type> eventsDataTypes)
        {
            try
            {
                JObject json = JObject.Parse(message);

                JToken actionValue;
                if (json.TryGetValue("action", out actionValue))
                {
                    var actionName = actionValue.ToString();

                    JToken eventValue;
                    // An "event" field takes precedence, so server pushes need neither server_time
                    // nor a matching request; the event's model type is looked up by action name.
                    if (json.TryGetValue("event", out eventValue))
                    {
                        Type eventType = GetEventDataType(eventsDataTypes, actionName);
                        return new ServerEvent(connectionType, eventValue, actionName, eventType);
                    }

                    long serverTime = 0;
                    // Every non-event action must carry server_time; when it is missing, GetValue
                    // returns null and ToObject throws, and the outer catch turns this into status
                    // 1002.
                    try
                    {
                        serverTime = json.GetValue("server_time").ToObject<long>();
                    }
                    catch
                    {
                        throw new Exception("Error parsing server_time");
                    }

                    JToken result;
                    // A keep_alive result is accepted without a request, so it uses the caller's
                    // compression flag and no model type.
                    if (actionName == "keep_alive" && json.TryGetValue("result", out result))
                        return new ResponseSuccess(result, actionName, serverTime, compression, null);
                    
                    // Any other action needs the pending request: its compression flag and model
                    // type drive the decode. Without a request the message ends as status 1002.
                    if (request != null)
                    {
                        Debug.Assert(request.Type == MessageType.GameRequest, "Invalid request type!");
                        Debug.Assert(request is GameRequest, "Invalid request type!");
                        GameRequest gameRequest = (GameRequest)request;
                        var requestActionName = gameRequest.ActionName;

                        Debug.AssertFormat(actionName == requestActionName, "Action name of response [{0}] doesn't match request action [{1}]!", actionName, requestActionName);

                        JToken successResult;
                        // "result" is checked before "error"; a message carrying neither is
                        // rejected with status 1002.
                        if (json.TryGetValue("result", out successResult))
                            return new ResponseSuccess(successResult, actionName, serverTime, gameRequest.IsCompressed, gameRequest.ModelDataType);

                        JToken error;
                        if (json.TryGetValue("error", out error))
                            return new ResponseError(error, actionName);

                        throw new Exception("Missing result or error!");
                    }
                    
                    throw new Exception("Invalid response or server event!");
                }

				JToken status;
				// Only an object-valued status whose action is "disconnect" yields code 1007. A
				// plain string status such as "OK" has no values, so it falls through to chat
				// parsing.
				if(json.TryGetValue("status", out status) && status.HasValues && status.SelectToken("action").ToObject<string>() == disconnectActionSignature)
				{
					return ResponseError.CreateCustomError(1007, null, null);
				}

				if(connectionType == ConnectionType.ChatServer)	
					return ParseChatResponse(json, request, eventsDataTypes);
				
				throw new Exception("Missing action!");
            }
            catch (Exception e)
            {
				return ResponseError.CreateCustomError(1002, e.Message, message);
            }
        }

		private static Response ParseChatResponse(JObject json, Request request, Dictionary<string, Type> eventsDataTypes)
		{
			// Checked in order: status, then error, then message. The first key present decides
			// the result, and anything else is rejected.
			JToken action;
			if(json.TryGetValue("status", out action))
			{
				if(action.ToString() == okStatus)
					return new ResponseSuccess(action, string.Empty, 0, false, null);
				else throw new Exception("Invalid chat response status: " + json);
			}

			if(json.TryGetValue("error", out action))
				return new ResponseError(action, string.Empty);

			if(json.TryGetValue("message", out action))
			{
				// The message value may be a nested object or JSON held in a string; ToString
				// followed by Parse handles both. The event is built from this whole inner object.
				JObject jsonObj = JObject.Parse(action.ToString());
				string actionName = jsonObj.SelectToken("action").ToString();
                Type eventType = GetEventDataType(eventsDataTypes, actionName);
				return new ServerEvent(ConnectionType.ChatServer, jsonObj, actionName, eventType);
			}

			throw new Exception("Invalid chat response: " + json);
		}

        /// <summary>
        /// Returns null when no map is given or the action is unknown; the ServerEvent then leaves
        /// ModelData null.
        /// </summary>
        private static Type GetEventDataType(Dictionary<string, Type> eventsDataTypes, string actionName)
        {
            Type eventType = null;
            if (eventsDataTypes != null)
                eventsDataTypes.TryGetValue(actionName, out eventType);

            return eventType;
        }
    }
}
