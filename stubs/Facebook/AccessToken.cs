// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the signed-in user's access token.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
    }
}
