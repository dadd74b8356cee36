// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the access token of the logged-in user
// and the results the SDK's calls answer with.
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Tokens here hold only a token string and a user id, unlike the SDK's, which also carry an
    /// expiry time and permissions.
    /// </summary>
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        /// <summary>The logged-in user's token, or null.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    internal abstract class ResultBase : IResult
    {
        protected ResultBase(IDictionary<string, object> resultDictionary, string error)
        {
            ResultDictionary = resultDictionary;
            Error = error;
        }

        public string Error { get; private set; }
        /// <summary>
        /// This is always false here, while the SDK reports true when the user cancels a login.
        /// </summary>
        public bool Cancelled { get { return false; } }
        public IDictionary<string, object> ResultDictionary { get; private set; }
    }

    internal class LoginResult : ResultBase, ILoginResult
    {
        public LoginResult(AccessToken accessToken, string error)
            : base(accessToken == null ? null : new Dictionary<string, object>
            {
                { "access_token", accessToken.TokenString },
                { "user_id", accessToken.UserId },
            }, error)
        {
            AccessToken = accessToken;
        }

        public AccessToken AccessToken { get; private set; }
    }

    internal class GraphResult : ResultBase, IGraphResult
    {
        public GraphResult(IDictionary<string, object> result, string error)
            : base(result, error)
        {
        }
    }
}
