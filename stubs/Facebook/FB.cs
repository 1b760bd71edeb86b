// Stand-in for Facebook.Unity's FB and AccessToken (sign-in stand-in): the setting FB_USER ("id:name") names the
// signed-in user and FB_FRIENDS ("id:name,id:name") their friends, read at each call; without FB_USER, login is
// cancelled; Graph answers /me and /me/friends from them, and /{id}/picture with a blank placeholder picture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public class AccessToken
    {
        public string UserId { get; private set; }
        public string TokenString { get; private set; }

        /// <summary>The session of the user FB_USER names (the device remembers that sign-in); null without one.</summary>
        public static AccessToken CurrentAccessToken
        {
            get
            {
                string[] users = FB.Users("FB_USER");
                if (!FB.IsInitialized || users.Length == 0)
                    return null;
                string id = FB.Split(users[0])[0];
                return new AccessToken { UserId = id, TokenString = "fb-token-" + id };
            }
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            UnityEngine.Debug.Log(AccessToken.CurrentAccessToken != null ? "Facebook: signed in as " + AccessToken.CurrentAccessToken.UserId : "Facebook: no user signed in (FB_USER unset)");
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>App events go nowhere here.</summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result;
            if (!IsInitialized)
                result = Result.Failed("FB.Init has not been called");
            else if (IsLoggedIn)
                result = new Result(new Dictionary<string, object>
                {
                    { "user_id", AccessToken.CurrentAccessToken.UserId },
                    { "access_token", AccessToken.CurrentAccessToken.TokenString },
                    { "granted_permissions", string.Join(",", permissions) }
                });
            else
                result = new Result(new Dictionary<string, object> { { "cancelled", true } }) { Cancelled = true };
            if (callback != null)
                callback(result);
        }

        /// <summary>Answers /me, /me/friends and /{id}/picture; other paths are an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            string[] path = query.Split('?')[0].Trim('/').Split('/');
            AccessToken token = AccessToken.CurrentAccessToken;
            Result result;
            if (token == null)
                result = Result.Failed("An active access token must be used to query information about the current user.");
            else if (path.Length == 1 && path[0] == "me")
                result = new Result(Person(Users("FB_USER")[0]));
            else if (path.Length == 2 && path[0] == "me" && path[1] == "friends")
            {
                var data = new List<object>();
                foreach (string friend in Users("FB_FRIENDS"))
                    data.Add(Person(friend));
                result = new Result(new Dictionary<string, object> { { "data", data } });
            }
            else if (path.Length == 2 && path[1] == "picture")
                result = Picture(path[0], query);
            else
                result = Result.Failed("Unsupported get request: " + query);
            if (callback != null)
                callback(result);
        }

        /// <summary>
        /// With redirect=false (the only form asked here) Graph answers data.url, the address of the picture; here that is a
        /// blank placeholder PNG of the asked size (50 by 50 by default) written under temporaryCachePath/facebook. The
        /// JSON answer carries the small texture Unity makes of data that is not an image.
        /// </summary>
        static Result Picture(string id, string query)
        {
            var args = HttpUtility.ParseQueryString(query.Substring(query.IndexOf('?') + 1));
            int width, height;
            if (!int.TryParse(args["width"], out width))
                width = 50;
            if (!int.TryParse(args["height"], out height))
                height = width;
            string file = Path.Combine(Application.temporaryCachePath, "facebook", id + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new Texture2D(width, height).EncodeToPNG());
            var data = new Dictionary<string, object> { { "url", new Uri(file).AbsoluteUri } };
            return new Result(new Dictionary<string, object> { { "data", data } }) { Texture = new Texture2D(8, 8) };
        }

        internal static string[] Users(string setting)
        {
            string value = Environment.GetEnvironmentVariable(setting) ?? "";
            return value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        /// <summary>"id:name" as {id, name}; the name defaults to the id.</summary>
        internal static string[] Split(string user)
        {
            int colon = user.IndexOf(':');
            return colon < 0 ? new[] { user, user } : new[] { user.Substring(0, colon), user.Substring(colon + 1) };
        }

        static Dictionary<string, object> Person(string user)
        {
            string[] parts = Split(user);
            return new Dictionary<string, object> { { "id", parts[0] }, { "first_name", parts[1] } };
        }
    }
}
