// Stand-in for Unity's TextAsset: working replacement, written for this headless build.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        internal TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes; }
    }
}
