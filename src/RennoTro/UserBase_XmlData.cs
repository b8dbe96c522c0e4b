/*
 * Static helpers that turn objects into XML text and back with XmlSerializer, and escape or
 * unescape XML metacharacters in plain strings. Failures are caught and logged instead of thrown.
 * Serializing then returns an empty string, and deserializing returns a new default instance of
 * the requested type. XmlSerializeObject, used by _GameBaseData.SaveData, writes indented,
 * declaration-free XML without the xsi/xsd namespaces and with single-quoted attributes.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace RennoTro
{
public class UserBase_XmlData
{
	/// <summary>
	/// XML出力時、文字列エンコードをUTF-8にする為のStringWriter
	/// </summary>
	public sealed class Utf8StringWriter : StringWriter
	{
		/// <summary>
		/// A plain StringWriter reports UTF-16, which XmlSerializer writes into the XML
		/// declaration; this override makes the declaration say utf-8.
		/// </summary>
		public override Encoding Encoding { get { return Encoding.UTF8; } }
	}

	/// <summary>
	/// The default UTF8Encoding replaces invalid byte sequences with U+FFFD rather than throwing.
	/// </summary>
	static string UTF8ByteArrayToString(byte[] characters)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		string constructedString = encoding.GetString(characters);

		return (constructedString);
	}

	static byte[] StringToUTF8ByteArray(string pXmlString)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(pXmlString);
		return byteArray;
	}

	//オブジェクトを直列化して、XML文字列を作成
	private static string SerializeObject( object pObject, Type type )
	{
		try
		{
			// XmlSerializer初期化
			XmlSerializer sirializer = new XmlSerializer(type );

			// UTF-8エンコーディングを使用したStringWriter
			Utf8StringWriter sWriter = new Utf8StringWriter ();

			sirializer.Serialize( sWriter, pObject );

			return sWriter.ToString();
		}
		catch( Exception e )
		{
			CLog.LogWarning( "*** Error SerializeObject -> " + e );
			return string.Empty;
		}
	}
	
	//XML文字列からオブジェクトを復元
	public static object DeserializeObject( string pXmlizedString, Type type )
	{
		XmlSerializer serializer = new XmlSerializer (type);
		
		try
		{
            // Malformed text or a root element that does not match type ends up in the catch
            // below.
            return serializer.Deserialize( new StringReader( pXmlizedString ) );
		
		}
		catch( Exception e )
		{
            CLog.LogWarning( "*** Error DeserializeObject -> type=" + type +", XmlString=\n" + pXmlizedString + "\n Err->" + e );
            // Requires type to have a public parameterless constructor.
            return Activator.CreateInstance( type );
		}
	}

    
    public static string XmlRead_String_Replace(string msg)
    {
        //* 허용된 문자
        //          A~Z
        //          a ~ z
        //          0 ~ 9
        //          - _ . ! ~ * ' ( )
        //* 허용되지 않는 문자
        //          ASCII 외의 문자
        //          ' " < > & 메타 문자 등
        //& lt; > 값을 갖는 것을 문자로 변환
        string Body2 = msg;
        Body2 = Body2.Replace("&lt;", "<");
        Body2 = Body2.Replace("&gt;", ">");
        Body2 = Body2.Replace("&apos;", "'");
        Body2 = Body2.Replace("&quot;", "\"");
        // &amp is undone last, so text written as "&amplt;" reads back as "&lt;" rather than "<".
        Body2 = Body2.Replace("&amp", "&");
        return Body2;
    }
    public static string XmlWrite_String_Replace(string msg)
    {
        //* 허용된 문자
        //          A~Z
        //          a ~ z
        //          0 ~ 9
        //          - _ . ! ~ * ' ( )
        //* 허용되지 않는 문자
        //          ASCII 외의 문자
        //          ' " < > & 메타 문자 등
        //변환해야 할 메타 문자 
        // & -> &amp
        // " -> &quot;
        // ' -> &apos;
        // < -> &lt;
        // > -> &gt;
        string Body2 = msg;
        // The ampersand is escaped first so the ampersands added by the later entities are not
        // escaped again; "<" becomes "&lt;", not "&amplt;".
        Body2 = Body2.Replace("&", "&amp");
        Body2 = Body2.Replace("\"", "&quot;");
        Body2 = Body2.Replace("'", "&apos;");
        Body2 = Body2.Replace("<", "&lt;");
        Body2 = Body2.Replace(">", "&gt;");
        return Body2;
    }
  
    public static string XmlSerializeObject(object pObject)
    {
        try
        {
            // Passing false omits the byte order mark, so the decoded string does not start with
            // U+FEFF.
            UTF8Encoding encoding = new UTF8Encoding(false);
            var types = new Type[] { typeof(System.Object) };
            using (MemoryStream memStm = new MemoryStream())
            {
                var settings = new XmlWriterSettings() { OmitXmlDeclaration = true, Encoding = encoding, Indent = true };
                using (var xtw = XmlWriter.Create(memStm, settings))
                {
                    var namespaces = new XmlSerializerNamespaces();
                    // An empty prefix mapped to an empty namespace stops the serializer from
                    // adding xmlns:xsi and xmlns:xsd to the root.
                    namespaces.Add(string.Empty, string.Empty);

                    var sirializer = new XmlSerializer(pObject.GetType(), types);
                    sirializer.Serialize(xtw, pObject, namespaces);
                }

                // By this point the XmlWriter using block has closed, which flushes all output
                // into memStm before ToArray reads it.
                string xml = string.Empty;
                xml += encoding.GetString(memStm.ToArray());
                // Every double quote becomes a single quote, including those in text content;
                // version="3" becomes version='3'.
                xml = xml.Replace('\"', '\'');
                return xml;
            }
        }
        catch (Exception e)
        {
            CLog.LogWarning("*** Error XmlSerializeObject -> " + e);
            return string.Empty;
        }
    }

}
}
