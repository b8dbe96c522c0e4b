// Stand-in for Unity's Social (UnityEngine.SocialPlatforms), Handheld and AndroidJavaObject/AndroidJavaClass: plain stand-in (no account signed in, no movie played, no Java plugin: calls answer default, but the Kakao SDK's, see KakaoSdk.cs), written for this headless build.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string userName { get { return ""; } }
            public string id { get { return ""; } }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
    }

    public enum FullScreenMovieControlMode { CancelOnInput }
    public enum FullScreenMovieScalingMode { Fill }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return false; }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Every call goes to KakaoSdk by method name alone, whatever the object or arguments,
        /// while Unity's AndroidJavaObject invokes that Java method with the given arguments.
        /// </summary>
        public void Call(string methodName, params object[] args) { KakaoSdk.Call(methodName); }
        public void CallStatic(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
