// Stands in for the Facebook SDK for Unity (Facebook.Unity): plain stand-in for a device with no Facebook account.
// Init succeeds; a log-in comes back cancelled (the user closed the dialog); nobody is logged in, so Graph calls fail
// and there are no friends; app requests and invites come back cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    internal class StandInResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }

        internal static readonly StandInResult Cancel = new StandInResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        internal static readonly StandInResult NotLoggedIn = new StandInResult { Error = "User is not logged in", RawResult = string.Empty };
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Fixed false in this stub, whereas the SDK reports whether a user is logged in.
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>
        /// The callback gets a cancelled result at once and no dialog is shown, unlike the SDK,
        /// which opens its log-in dialog.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
                callback(StandInResult.Cancel);
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (callback != null)
                callback(StandInResult.NotLoggedIn);
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            if (callback != null)
                callback(StandInResult.Cancel);
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                if (callback != null)
                    callback(StandInResult.Cancel);
            }
        }
    }
}
