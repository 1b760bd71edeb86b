// Stand-in for the AWS SDK for Unity's runtime types (Amazon.Runtime; AWS stand-in): credentials base and the
// callback style of the Unity SDK (AmazonServiceCallback with an AmazonServiceResult holding Response or Exception).
using System;

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public TResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }
    }
}
