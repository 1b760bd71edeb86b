// Stand-in for Facebook.Unity's results (sign-in stand-in): IResult, ILoginResult and IGraphResult over the JSON the
// stand-in FB answers with and the texture made of the answer.
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Unlike the Facebook SDK's IResult, this one has no Cancelled property; only Result carries
    /// it.
    /// </summary>
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    /// <summary>
    /// Unlike the Facebook SDK's ILoginResult, this one has no AccessToken property.
    /// </summary>
    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public Texture2D Texture { get; set; }
        public bool Cancelled { get; set; }

        public Result(Dictionary<string, object> data)
        {
            ResultDictionary = data;
            RawResult = Json.Serialize(data);
        }

        public static Result Failed(string error)
        {
            var data = new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } };
            return new Result(data) { Error = error };
        }

        public override string ToString()
        {
            return "Result: Cancelled=" + Cancelled + ", Error=" + (Error ?? "") + ", RawResult=" + RawResult;
        }
    }
}
