// Small helpers of the RennoTro framework: parameter tables, PlayerPrefs (plain and RC4-encrypted), editor switches.
using System.Collections;
using System.IO;
using System.Reflection;
using TangentFramework;
using UnityEngine;

namespace RennoTro
{
    public static class UTIL
    {
        // 1 lets WWWData fetch the tables by WWW from the server instead of the table bundle.
        public static int downloadGoogleDocsDirectly = 0;

        /// <summary>
        /// Pairs consecutive arguments as key and value: Hash("Text", "hi", "n", 3) gives Text→"hi"
        /// and n→3. An odd trailing argument is ignored, and a repeated key keeps the later value.
        /// </summary>
        public static Hashtable Hash(params object[] args)
        {
            Hashtable table = new Hashtable();
            for (int i = 0; i + 1 < args.Length; i += 2)
                table[args[i]] = args[i + 1];
            return table;
        }

        public static bool IsEditor()
        {
            return false;
        }

        public static bool IsEditorDEVLOGIN()
        {
            return false;
        }

        public static bool DownloadGoogleDocsDirectly()
        {
            return downloadGoogleDocsDirectly == 1;
        }

        public static void PreSetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        public static int PreGetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void PreSetStringWithEncrypt(string key, string value)
        {
            // The value is RC4-encrypted with GameDefine.SerializeKey before it is stored. It must
            // be read back through PreGetStringWithDecrypt, not PlayerPrefs.GetString.
            PlayerPrefs.SetString(key, RC4Crypt.EncryptRC4(GameDefine.SerializeKey, value));
            PlayerPrefs.Save();
        }

        public static string PreGetStringWithDecrypt(string key, string defaultValue)
        {
            // A missing key returns defaultValue without any decryption.
            if (!PlayerPrefs.HasKey(key))
                return defaultValue;
            return RC4Crypt.DecryptRC4(GameDefine.SerializeKey, PlayerPrefs.GetString(key));
        }

        public static void PreSetIntWithEncrypt(string key, int value)
        {
            PreSetStringWithEncrypt(key, value.ToString());
        }

        public static int PreGetIntWithDecrypt(string key, int defaultValue)
        {
            int value;
            // Passing null as the default means a missing key gives null, TryParse fails and
            // defaultValue is returned. A stored value that doesn't decrypt to an integer falls
            // back the same way.
            return int.TryParse(PreGetStringWithDecrypt(key, null), out value) ? value : defaultValue;
        }

        // Reads the stage's sp_ property (or field) named memberName.
        public static void GetMemberValue<T>(Stage stage, string memberName, out T value) where T : class
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            // Both a property and a field are looked up, public or not, and the property wins when
            // both exist. A value not assignable to T comes out as null through the as cast.
            PropertyInfo property = stage.GetType().GetProperty(memberName, flags);
            FieldInfo field = stage.GetType().GetField(memberName, flags);
            value = (property != null ? property.GetValue(stage, null) : field != null ? field.GetValue(stage) : null) as T;
        }

        public static string ReadBuildNumber(string fileName)
        {
            string path = Path.Combine(Application.streamingAssetsPath, fileName);
            // A missing file gives "0". The contents are trimmed so a trailing newline doesn't
            // become part of the number.
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "0";
        }

        // Nothing is cached between requests here, so there is no history to delete.
        public static void DeleteInternetHistory()
        {
        }

        public static void Set3DObjectPosition(GameObject obj3D, GameObject uiObj)
        {
            // Copies only the world position. Rotation and scale of obj3D stay as they were.
            obj3D.transform.position = uiObj.transform.position;
        }
    }
}
