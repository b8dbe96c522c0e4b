// Helpers of the framework: the table reader GetInstance_Docs, list and JSON conversions, encrypted saves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace TangentFramework
{
    public static class Utils
    {
        /// <summary>
        /// Shared by every JSON read and write here: public fields are included because the row and
        /// save classes expose plain fields, names match regardless of case, and numbers written as
        /// quoted strings such as "12" are accepted.
        /// </summary>
        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
        };

        public static T GetInstance_Docs<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, JsonOptions);
        }

        // lines[0]: the column names, tab-separated, named after the row class's public fields; then one tab-separated line per row.
        public static T GetInstance_Docs<T>(string[] lines)
        {
            // T must be an array of the row type or a generic type whose first argument is it,
            // such as List<Row>; a non-generic, non-array T makes GetGenericArguments()[0] throw.
            Type rowType = typeof(T).IsArray ? typeof(T).GetElementType() : typeof(T).GetGenericArguments()[0];
            // Trailing carriage returns from CRLF text are stripped and blank lines dropped, so
            // the header is the first non-blank line and the row number in the error log counts
            // only kept lines, with the header as 0.
            List<string> rows = lines.Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length > 0).ToList();
            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(rowType));
            if (rows.Count > 0)
            {
                // Each header name is trimmed and looked up case-sensitively as a public field,
                // then as a public property; an unknown name leaves null, which neither branch
                // below matches, so that column is skipped.
                MemberInfo[] columns = rows[0].Split('\t').Select(name => (MemberInfo)rowType.GetField(name.Trim()) ?? rowType.GetProperty(name.Trim())).ToArray();
                for (int r = 1; r < rows.Count; r++)
                {
                    object row = Activator.CreateInstance(rowType);
                    string[] cells = rows[r].Split('\t');
                    // A row with fewer cells than columns leaves the remaining members at their
                    // constructor values; cells past the last column are ignored.
                    for (int c = 0; c < columns.Length && c < cells.Length; c++)
                    {
                        // A cell that fails to convert is logged and its member keeps its prior
                        // value; the row is still added.
                        try
                        {
                            if (columns[c] is FieldInfo f)
                                f.SetValue(row, ConvertCell(cells[c], f.FieldType));
                            else if (columns[c] is PropertyInfo p && p.CanWrite)
                                p.SetValue(row, ConvertCell(cells[c], p.PropertyType));
                        }
                        catch (Exception e)
                        {
                            CLog.LogError(string.Format("Utils.GetInstance_Docs / {0} row {1} column {2}: {3}", rowType.Name, r, columns[c].Name, e.Message));
                        }
                    }
                    list.Add(row);
                }
            }
            if (typeof(T).IsArray)
            {
                Array array = Array.CreateInstance(rowType, list.Count);
                list.CopyTo(array, 0);
                return (T)(object)array;
            }
            return (T)list;
        }

        /// <summary>
        /// Collections are tested before the empty check, so an empty cell for an int[] member
        /// gives an empty array, not null.
        /// </summary>
        static object ConvertCell(string cell, Type type)
        {
            cell = cell.Trim();
            if (type == typeof(string))
                return cell;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                // Parts are converted recursively and empty parts are skipped, so "1, 2,,3" as
                // int[] gives {1, 2, 3}.
                foreach (string part in cell.Split(','))
                    if (part.Trim().Length > 0)
                        items.Add(ConvertCell(part, elem));
                if (!type.IsArray)
                    return items;
                Array array = Array.CreateInstance(elem, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            // An empty scalar cell gives the type's default, such as 0 or false, or null for a
            // reference type.
            if (cell.Length == 0)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Names match ignoring case, and Enum.Parse also accepts a number, so "2" gives the
            // member whose value is 2.
            if (type.IsEnum)
                return Enum.Parse(type, cell, true);
            // Only "1" or "true" in any case is true; "yes", "0" or any other text is false, with
            // no error.
            if (type == typeof(bool))
                return cell == "1" || cell.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime))
                return DateTime.Parse(cell, CultureInfo.InvariantCulture);
            // Numbers use the invariant culture, so "1.5" needs a dot as its decimal separator;
            // text that does not parse throws, which the caller logs.
            return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
        }

        public static bool IsEnumParseName(Type enumType, string name)
        {
            // Unlike ConvertCell's enum parse, this match is exact and case-sensitive, and numeric
            // text never matches; a null name gives false.
            return name != null && Enum.GetNames(enumType).Contains(name);
        }

        public static float RoundValue(float value, int digits)
        {
            // Math.Round rounds ties to even, so RoundValue(0.125f, 2) gives 0.12.
            return (float)Math.Round(value, digits);
        }

        public static int[] ConvertToIntList(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new int[0];
            // Entries are trimmed and empty ones skipped: "1, 2,,3" gives {1, 2, 3}; a non-numeric
            // entry throws FormatException.
            return text.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        public static string[] ConvertToStrList(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new string[0];
            // Unlike ConvertToIntList, empty entries stay: "a,,b" gives {"a", "", "b"}.
            return text.Split(',').Select(s => s.Trim()).ToArray();
        }

        public static byte[] ConvertToByteList(this string text)
        {
            // Each int is narrowed with no range check under C#'s default unchecked arithmetic, so
            // 256 becomes 0 and -1 becomes 255.
            return ConvertToIntList(text).Select(i => (byte)i).ToArray();
        }

        public static string ConvertIntListToString(int[] list)
        {
            return string.Join(",", list);
        }

        // {"key":[[a,b],[c,d]]} (or the bare array): each entry becomes the texts of its values.
        public static List<string[]> ConvertJsonToStringList(string key, string json)
        {
            List<string[]> result = new List<string[]>();
            if (string.IsNullOrEmpty(json))
                return result;
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement root = doc.RootElement;
                JsonElement list;
                // The key lookup is case-sensitive; an object without the key, or a root that is
                // neither object nor array, gives an empty list.
                if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty(key, out list)) { }
                else if (root.ValueKind == JsonValueKind.Array) list = root;
                else return result;
                if (list.ValueKind != JsonValueKind.Array)
                    return result;
                foreach (JsonElement entry in list.EnumerateArray())
                {
                    // An array entry gives its values, an object entry its property values in
                    // order with the names dropped, and a scalar a one-element array:
                    // [[1,"a"],{"x":2},true] gives ["1","a"], ["2"], ["true"].
                    if (entry.ValueKind == JsonValueKind.Array)
                        result.Add(entry.EnumerateArray().Select(JsonText).ToArray());
                    else if (entry.ValueKind == JsonValueKind.Object)
                        result.Add(entry.EnumerateObject().Select(p => JsonText(p.Value)).ToArray());
                    else
                        result.Add(new string[] { JsonText(entry) });
                }
            }
            return result;
        }

        static string JsonText(JsonElement e)
        {
            // Strings lose their quotes; numbers, booleans, null and nested values keep their raw
            // JSON text, so null becomes "null".
            return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        }

        public static string BuildJson<T>(List<T> list)
        {
            return JsonSerializer.Serialize(list, JsonOptions);
        }

        public static string RestrictEmoji(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in text)
            {
                UnicodeCategory cat = char.GetUnicodeCategory(ch);
                // Every surrogate half is dropped, so all characters outside the Basic
                // Multilingual Plane go, along with other symbols and private-use characters from
                // within it.
                if (!char.IsSurrogate(ch) && cat != UnicodeCategory.OtherSymbol && cat != UnicodeCategory.PrivateUse)
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        public static void SaveWithEncrypt<T>(T data, string key)
        {
            string json = JsonSerializer.Serialize(data, JsonOptions);
            PlayerPrefs.SetString(key, RC4Crypt.EncryptRC4(GameDefine.SerializeKey, json));
            PlayerPrefs.Save();
        }

        // Fills `data` in place from the save; nothing saved leaves it as it is; a broken save throws.
        public static void LoadWithDecrypt<T>(string key, T data)
        {
            if (!PlayerPrefs.HasKey(key))
                return;
            string json = RC4Crypt.DecryptRC4(GameDefine.SerializeKey, PlayerPrefs.GetString(key));
            // The save is read into a new object of data's runtime type, and only its public
            // instance fields are copied over; properties and private fields of data keep their
            // values, and a field absent from the saved JSON takes whatever the new object was
            // built with.
            object loaded = JsonSerializer.Deserialize(json, data.GetType(), JsonOptions);
            foreach (FieldInfo f in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                f.SetValue(data, f.GetValue(loaded));
        }
    }
}
