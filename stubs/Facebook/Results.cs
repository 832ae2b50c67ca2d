// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the results handed to callbacks.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    internal class Result : ILoginResult, IShareResult, IGraphResult
    {
        public string Error { get; set; }

        public IDictionary<string, object> ResultDictionary { get; set; }

        public string RawResult { get; set; }

        public bool Cancelled { get; set; }

        public string PostId { get; set; }
    }
}
