// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): headless sign-in with the local test user.
// Init completes at once; login signs in the user described by a JSON settings file (FacebookTestUser.json
// beside the assembly, or the path in HOPE_FACEBOOK_USER); API answers Graph queries for that user and
// friends from the file; ShareLink answers with a post id. Nothing goes over the network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public static class FB
    {
        public const string SettingsVariable = "HOPE_FACEBOOK_USER";

        private static TestUser user;
        private static int shareCount;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return user != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var result = new Result();
            if (!IsInitialized)
            {
                result.Error = "FB.Init has not been called";
            }
            else
            {
                try
                {
                    user = TestUser.Load(SettingsPath());
                    AccessToken.CurrentAccessToken = new AccessToken(user.Id);
                    result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { { "user_id", user.Id } });
                }
                catch (Exception e) when (e is IOException || e is JsonException || e is InvalidDataException || e is UnauthorizedAccessException)
                {
                    result.Error = "Test user settings: " + e.Message;
                }
            }
            callback?.Invoke(result);
        }

        public static void LogOut()
        {
            user = null;
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new Result();
            var answer = user == null ? null : Answer(query, method);
            if (user == null)
            {
                result.Error = "An active access token must be used to query information about the current user.";
            }
            else if (answer == null)
            {
                result.Error = "Unsupported " + method + " request: " + query;
            }
            else
            {
                result.ResultDictionary = answer;
                result.RawResult = JsonSerializer.Serialize(answer);
            }
            callback?.Invoke(result);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            var result = new Result();
            if (user == null)
            {
                result.Error = "User is not logged in";
            }
            else
            {
                shareCount++;
                result.PostId = user.Id + "_" + shareCount;
                result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { { "postId", result.PostId } });
            }
            callback?.Invoke(result);
        }

        private static string SettingsPath()
        {
            var path = Environment.GetEnvironmentVariable(SettingsVariable);
            return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "FacebookTestUser.json") : path;
        }

        // Answers "<id>?fields=..." and "<id>/friends?fields=...&limit=N" (id may be "me"); null when unsupported.
        private static Dictionary<string, object> Answer(string query, HttpMethod method)
        {
            if (method != HttpMethod.GET || string.IsNullOrEmpty(query))
            {
                return null;
            }
            var parts = query.TrimStart('/').Split('?');
            var path = parts[0].Split('/');
            var parameters = (parts.Length > 1 ? parts[1] : string.Empty)
                .Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2))
                .ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty);
            var fields = parameters.TryGetValue("fields", out var f) ? f.Split(',', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            var id = path[0] == "me" ? user.Id : path[0];

            if (path.Length == 1)
            {
                var person = id == user.Id ? user : user.Friends.FirstOrDefault(p => p.Id == id);
                return person == null ? null : person.Fields(fields);
            }
            if (path.Length == 2 && path[1] == "friends" && id == user.Id)
            {
                var limit = parameters.TryGetValue("limit", out var l) && int.TryParse(l, out var n) ? n : 25;
                IList<object> data = user.Friends.Take(limit).Select(p => (object)p.Fields(fields)).ToList();
                return new Dictionary<string, object> { { "data", data } };
            }
            return null;
        }

        private class TestUser
        {
            public string Id;
            public string FirstName;
            public List<TestUser> Friends = new List<TestUser>();

            public static TestUser Load(string path)
            {
                using (var document = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    var root = document.RootElement;
                    var loaded = Read(root);
                    if (root.TryGetProperty("friends", out var friends))
                    {
                        foreach (var friend in friends.EnumerateArray())
                        {
                            loaded.Friends.Add(Read(friend));
                        }
                    }
                    return loaded;
                }
            }

            private static TestUser Read(JsonElement element)
            {
                var id = element.TryGetProperty("id", out var i) ? i.GetString() : null;
                if (string.IsNullOrEmpty(id))
                {
                    throw new InvalidDataException("every user needs an \"id\"");
                }
                return new TestUser
                {
                    Id = id,
                    FirstName = element.TryGetProperty("first_name", out var n) ? n.GetString() : string.Empty
                };
            }

            public Dictionary<string, object> Fields(IEnumerable<string> fields)
            {
                var answer = new Dictionary<string, object> { { "id", Id } };
                foreach (var field in fields)
                {
                    if (field == "first_name" || field == "name")
                    {
                        answer[field] = FirstName;
                    }
                }
                return answer;
            }
        }
    }
}
