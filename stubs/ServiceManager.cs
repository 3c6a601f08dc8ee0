// Stand-in for the service layer (not the real one): base settings, the ad network (none here: an
// ad is logged and answered as shown, unless a test sets the answer) and the Parse API settings.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ServiceManager
{
    public static class BaseSettings
    {
        public static readonly Setting<string> PublicDomain = new Setting<string>("PublicDomain", "https://example.com");
    }

    public static class API
    {
        /// <summary>PARSE_URL points it at another server, e.g. http://127.0.0.1:8090/.</summary>
        public static string ParseUrl = Environment.GetEnvironmentVariable("PARSE_URL") ?? "https://api.parse.com/1/";

        public static readonly Dictionary<string, string> ParseHeaders = new Dictionary<string, string>
        {
            { "X-Parse-Application-Id", "picturebook" },
            { "X-Parse-REST-API-Key", "picturebook-rest" }
        };
    }

    public class IAdsManager
    {
        public static readonly IAdsManager Instance = new IAdsManager();

        /// <summary>What Show answers: whether the ad was shown.</summary>
        public bool Answer = true;

        public bool Show(Action<bool> callback, int x, int y)
        {
            Debug.Log("Ad shown: " + Answer);
            return Answer;
        }
    }
}
