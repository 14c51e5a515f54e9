/*
 * Loads, saves and queries small XML documents kept either as Unity Resources text assets or as
 * .xd files under Application.persistentDataPath. A failed asset load logs and returns null. A
 * failed file load instead returns a fresh in-memory document holding only an empty root element.
 * SelectNodeL1 and SelectNodeL2 find or create child elements under that root, and the ReadAttr
 * helpers return typed attribute values with defaults. SaveXML writes the changed document back,
 * so callers usually load, select, read or set attributes, then save.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System;


public class AlralioUtils
{

	/// <summary>
	/// The path is relative to a Resources folder. If no TextAsset is found, data is null and the
	/// dereference throws. The catch then logs the error and the caller receives null rather than a
	/// document.
	/// </summary>
	public static XmlDocument LoadFromAsset(string path) {
		try {
			XmlDocument doc = new XmlDocument ();

			TextAsset data =  Resources.Load<TextAsset>( path ); 
			MemoryStream stream = new MemoryStream(data.bytes);
			doc.Load(stream);
			return doc;
		} catch( Exception e ) {
			Debug.LogError ("Load " + path + " failed" + e.Message);
			return null;
		}
	}

	/// <summary>
	/// Any failure is swallowed, whether the .xd file is missing or its text isn't well-formed XML.
	/// The caller gets a new in-memory document whose only node is an empty createRootName element,
	/// and nothing reaches disk until SaveXML is called.
	/// </summary>
	public static XmlDocument LoadXML(string path, string createRootName = "Root") {
		try {
			XmlDocument doc = new XmlDocument ();

			byte[] data;
			// The file is read whole into a byte array and parsed afterward from a MemoryStream,
			// so the file handle is released before parsing starts.
			using (FileStream fs=new FileStream(Application.persistentDataPath + "/" + path + ".xd", FileMode.Open)) {
				int length = (int)fs.Length;
				data = new byte[length];
				fs.Position = 0; //seek
				fs.Read(data, 0, length);
				fs.Close();
			}
			using (MemoryStream stream = new MemoryStream(data)) {
				doc.Load(stream);
			}
			return doc;
		} catch( Exception ) {
			XmlDocument newDoc = new XmlDocument ();

			XmlElement root;
			root = newDoc.CreateElement (createRootName );

			newDoc.AppendChild (root);
			return newDoc;
		}
	}

	/// <summary>
	/// Uses the same read path as LoadXML. On failure it logs the reason, and the fresh document
	/// starts with an XML declaration (version 1.0, utf-8) before the root.
	/// </summary>
	public static XmlDocument LoadXMLWithEncode(string path, string createRootName = "Root") {
		try {
			XmlDocument doc = new XmlDocument ();

			byte[] data;
			using (FileStream fs=new FileStream(Application.persistentDataPath + "/" + path + ".xd", FileMode.Open)) {
				int length = (int)fs.Length;
				data = new byte[length];
				fs.Position = 0; //seek
				fs.Read(data, 0, length);
				fs.Close();
			}
			using (MemoryStream stream = new MemoryStream(data)) {
				doc.Load(stream);
			}
			return doc;
		} catch( Exception e ) {
			Debug.Log ("Load " + path + " fail and create new one. ex: " + e.Message);

			XmlDocument newDoc = new XmlDocument ();

			XmlDeclaration xmldecl = newDoc.CreateXmlDeclaration ("1.0", "utf-8", null);//加入XML的声明段落;<?xml version="1.0" encoding="utf-8"?>
			newDoc.AppendChild(xmldecl);

			XmlElement root;
			root = newDoc.CreateElement (createRootName);

			newDoc.AppendChild (root);
			return newDoc;
		}
	}

	/// <summary>
	/// Writes the document to path.xd, replacing any existing file, then writes a second copy to
	/// path.xml. Only the .xd copy is read back by LoadXML and LoadXMLWithEncode.
	/// </summary>
	public static void SaveXML( XmlDocument doc , string path)
	{
		MemoryStream stream = new MemoryStream();
		doc.Save(stream);
		byte[] data = stream.GetBuffer ();  

		stream.Seek(0, 0); //0开始的offset 
		using (FileStream fStream = new FileStream(Application.persistentDataPath + "/" + path + ".xd", FileMode.Create)) {
			stream.WriteTo(fStream);
			fStream.Flush();
			fStream.Close ();
		}

		//set xml only for debug
		doc.Save(Application.persistentDataPath + "/" + path + ".xml");

	}

	/// <summary>
	/// Deletes only the .xml copy that SaveXML writes; the .xd file remains. File.Delete does
	/// nothing when the file is absent.
	/// </summary>
	public static void DeleteXML(string path)
	{
		string file = Application.persistentDataPath + "/" + path + ".xml";
		File.Delete (file);
	}

    /// <summary>
    /// Looks up /rootName/key by XPath, so key must be a plain element name. rootName has to equal
    /// the document's actual root name; on a mismatch the lookup never matches and each call
    /// appends another key element. A newly created element is empty, so ReadAttr calls on it
    /// return their defaults.
    /// </summary>
    public static XmlElement SelectNodeL1(XmlDocument doc, string key, string rootName = "Root")
	{
		string path = "/" + rootName + "/" + key;
        XmlElement node = (XmlElement)doc.SelectSingleNode(path);
        if (node == null)
        {
            node = doc.CreateElement(key);
            // The new element goes under the root element and stays in memory, so the next save
            // writes it.
            doc.DocumentElement.AppendChild(node);
        }
        return node;
    }

    /// <summary>
    /// Applies the same find-or-create rule one level deeper. key2 is searched only among the
    /// direct children of the key1 element, and both levels are created when absent.
    /// </summary>
    public static XmlElement SelectNodeL2(XmlDocument doc, string key1, string key2, string rootName = "Root") {
        XmlElement l1 = SelectNodeL1(doc, key1, rootName);
        XmlElement l2 = (XmlElement)l1.SelectSingleNode(key2);
        if (l2 == null) {
            l2 = doc.CreateElement(key2);
            l1.AppendChild(l2);
        }
        return l2;
	}

	/// <summary>
	/// Enum.Parse here is case-sensitive and also accepts numeric text. An unknown name throws
	/// ArgumentException instead of falling back to defaultValue; only a null element or a missing
	/// attribute yields the default.
	/// </summary>
	public static T ReadAttrEnum<T> (XmlElement e, string name, T defaultValue)
	{
		if (e != null && e.HasAttribute (name)) {
			return (T)Enum.Parse (typeof(T), e.GetAttribute (name));
		} else {
			return defaultValue;
		}
	}

    /// <summary>
    /// An attribute that is present but not numeric throws FormatException. Only absence or a null
    /// element yields defaultValue.
    /// </summary>
    public static int ReadAttrInt(XmlElement e, string name, int defaultValue = 0)
    {
        if (e != null && e.HasAttribute(name))
        {
            return int.Parse(e.GetAttribute(name));
        }
		else
			return defaultValue;
    }

	/// <summary>
	/// Lowercase words and the digits 0 and 1 are matched first. Anything else is parsed as an
	/// integer, so "2" gives true, "-1" gives false, and "True" or "maybe" throws FormatException.
	/// </summary>
	public static bool ReadAttrBool (XmlElement e, string name, bool defaultValue = false)
	{
		if (e != null && e.HasAttribute (name)) {
			string v = e.GetAttribute (name);
			if (v == "true" || v == "yes" || v == "on" || v == "1") {
				return true;
			} else if (v == "false" || v == "no" || v == "off" || v == "0") {
				return false;
			} else {
				return int.Parse (e.GetAttribute (name)) > 0;
			}

		} else
			return defaultValue;
	}

	/// <summary>
	/// float.Parse follows the current culture, so the decimal separator it expects depends on the
	/// device locale.
	/// </summary>
	public static float ReadAttrFloat(XmlElement e, string name, float defaultValue = 0)
	{
		if (e != null && e.HasAttribute(name))
		{
			return float.Parse(e.GetAttribute(name));
		}
		else
			return defaultValue;
	}

	public static string ReadAttrStr(XmlElement e, string name, string defaultValue = "" )
	{
		if (e != null && e.HasAttribute(name))
		{
			return e.GetAttribute(name);
		}
		else
			return defaultValue;
	}

}
