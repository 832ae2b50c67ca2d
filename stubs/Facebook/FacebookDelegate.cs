// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the callback delegates.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);
}
