/*
 * Declares a social media platform adapter: SDK setup reported through the Initialized event,
 * login and logout with callbacks, sharing that reports success, friend and user lookups, and a
 * platform key.
 */
using System;
using System.Collections.Generic;

namespace TaltaTix.SocialMedia
{
    public interface ISocialMediaPlatform
    {
        event Action<bool, string> Initialized;

        void InitSDK();

        void Login(Action<bool> callback);

        void Logout();

        void Share(ShareContent content, Action<bool> callback);

        bool IsLoggedIn();
        bool IsInitialized();

        List<SocialMediaUser> GetFriends();
        SocialMediaUser GetFriend(string id);

        SocialMediaUser GetUser();

        string GetSocialMediaKey();
    }
}
