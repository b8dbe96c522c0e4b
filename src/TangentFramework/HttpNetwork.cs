// The game's HTTP layer: each request is a form POST to GAME_SERVER_URL/<path>; the JSON reply fills the packet's public fields.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace TangentFramework
{
    public class HttpNetwork
    {
        /// <summary>
        /// When true, a failed request is passed to DiffaultOfflineFunc after it is logged.
        /// </summary>
        public static bool offlineMode = false;

        public delegate void Callback(Packet p);

        public class Packet
        {
            // Case-sensitive: LoginInfo has both relaycharacterId and RelayCharacterId.
            static readonly JsonSerializerOptions ReplyOptions = new JsonSerializerOptions(Utils.JsonOptions) { PropertyNameCaseInsensitive = false };
            /// <summary>
            /// Set to -1 when the reply cannot be parsed; otherwise it takes the reply's own ERROR
            /// value.
            /// </summary>
            public int ERROR;
            internal string url;
            internal WWWForm form;
            internal Callback callback;
            WWW www;

            public WWW GetWWW()
            {
                return www;
            }

            public void Send()
            {
                www = new WWW(url, form);
            }

            internal void Read(string json)
            {
                try
                {
                    // The reply is deserialized into a new object of the packet's runtime type,
                    // and every public instance field is then copied onto this packet. A field the
                    // reply lacks takes the value a new instance starts with. The internal url,
                    // form and callback fields are left as they are.
                    object reply = JsonSerializer.Deserialize(json, GetType(), ReplyOptions);
                    foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        f.SetValue(this, f.GetValue(reply));
                }
                catch (Exception e)
                {
                    CLog.LogError("HttpNetwork / bad reply from " + url + " : " + e.Message);
                    ERROR = -1;
                }
            }
        }

        class Runner : MonoBehaviour { }
        static Runner runner;

        protected void SendWithParams(string url, Callback cb, Packet p, params object[] keyValues)
        {
            WWWForm form = new WWWForm();
            // Arguments are read as key, value pairs, and a trailing key without a value is
            // dropped. For example, ("id", 5, "name") sends only id=5. Values use the invariant
            // culture, so 1.5 stays "1.5", and null becomes an empty string.
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
                form.AddField(keyValues[i].ToString(), Convert.ToString(keyValues[i + 1], CultureInfo.InvariantCulture) ?? string.Empty);
            p.url = GamePath.ServerUrl + "/" + url;
            p.form = form;
            p.callback = cb;
            p.Send();
            AddPacket(p);
        }

        // Waits for the packet's request (already sent) and hands the reply to its callback, or to OnError.
        protected void AddPacket(Packet p)
        {
            // A single hidden GameObject, kept across scene loads, runs the coroutines of every
            // HttpNetwork.
            if (runner == null)
            {
                GameObject go = new GameObject("HttpNetwork");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            runner.StartCoroutine(Wait(p));
        }

        IEnumerator Wait(Packet p)
        {
            WWW www = p.GetWWW();
            yield return www;
            // A transport error skips Read and the callback. A parse error still reaches the
            // callback, with ERROR set to -1.
            if (!string.IsNullOrEmpty(www.error))
            {
                OnError(p);
                yield break;
            }
            p.Read(www.text);
            if (p.callback != null)
                p.callback(p);
        }

        protected virtual void OnError(Packet p)
        {
            CLog.Log("HttpNetwork / " + p.url + " : " + p.GetWWW().error);
            if (offlineMode)
                DiffaultOfflineFunc(p);
        }

        protected virtual void DiffaultOfflineFunc(Packet p)
        {
        }
    }
}
