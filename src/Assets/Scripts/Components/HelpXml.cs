/*
 * Loads XML documents, from a file path or through ResourceManager as a TextAsset, and reads typed
 * values from a node's attributes. Each GetValue overload returns true only when the attribute
 * exists and, for bool, holds a recognised spelling; on false the out value is a fixed default.
 * The Vector3 and Color overloads first read the attribute through the string overload and then
 * split the text on commas.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;

public class HelpXml
{
	public static XmlDocument Load(string xmlPath)
	{
		XmlDocument xml = new XmlDocument();
		xml.Load(xmlPath);

		return xml;
	}
	/// <summary>
	/// Returns null when the resource cannot be found, whereas Load lets XmlDocument throw on a
	/// missing file.
	/// </summary>
	public static XmlDocument LoadInResource(string xmlPath)
	{
		XmlDocument xml = new XmlDocument();
		TextAsset textAsset = ResourceManager.Instance.LoadResource(xmlPath, typeof(TextAsset)) as TextAsset;

		if (textAsset == null)
		{
			return null;
		}

		// The asset text is parsed through a StringReader, so no file path is involved; the reader
		// is disposed once loading finishes.
		using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(textAsset.text)))
		{
			xml.Load(reader);
		}

		return xml;
	}

	public static string GetInnerValue(XmlDocument xml, string key)
	{
		return xml.GetInnerValue(key);
	}

	public static string GetAttrValue(XmlNode node, string key, string attrKey)
	{
		return node.GetAttrValue(key, attrKey);
	}

	public static string GetAttrValue(XmlNode node, string key)
	{
		return node.GetAttrValue(key);
	}

	public static bool GetValue(XmlNode node, string key, out string value)
	{
		XmlAttribute attribute = node.Attributes[key];

		if (attribute == null)
		{
			value = string.Empty;
			return false;
		}

		value = attribute.Value;

		return true;
	}

	/// <summary>
	/// Goes through the string ToInt extension, so an empty attribute still returns true with value
	/// -1, and non-numeric text throws.
	/// </summary>
	public static bool GetValue(XmlNode node, string key, out int value)
	{
		XmlAttribute attribute = node.Attributes[key];

		if (attribute == null)
		{
			value = -1;
			return false;
		}

		value = attribute.Value.ToInt();

		return true;
	}

	static public bool GetValue(XmlNode node, string key, out float value)
	{
		XmlAttribute attribute = node.Attributes[key];

		if (attribute == null)
		{
			value = -1;
			return false;
		}

		value = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);

		return true;
	}

	static public bool GetValue(XmlNode node, string key, out bool value)
	{
		XmlAttribute attribute = node.Attributes[key];

		if (attribute == null)
		{
			value = false;
			return false;
		}

		// Matches exactly "true", "TRUE", "1" and their false forms; other text such as "True"
		// logs an error and returns false.
		if (attribute.Value == "true" || attribute.Value == "TRUE" || attribute.Value == "1")
		{
			value = true;
		}
		else if (attribute.Value == "false" || attribute.Value == "FALSE" || attribute.Value == "0")
		{
			value = false;
		}
		else
		{
			value = false;
			Debug.LogError("GetValue bool fail - value : " + attribute.Value);
			return false;
		}

		return true;
	}

	static public bool GetValue(XmlNode node, string key, out Vector3 value)
	{
		string tempValue;

		if (!GetValue(node, key, out tempValue))
		{
			value.x = 0;
			value.y = 0;
			value.z = 0;
			return false;
		}

		// Expects at least three comma-separated numbers: "1,2.5,0" gives (1, 2.5, 0); extra parts
		// are ignored, and fewer than three throw IndexOutOfRangeException.
		string[] tempFloats = tempValue.Split(',');

		value.x = float.Parse(tempFloats[0], System.Globalization.CultureInfo.InvariantCulture);
		value.y = float.Parse(tempFloats[1], System.Globalization.CultureInfo.InvariantCulture);
		value.z = float.Parse(tempFloats[2], System.Globalization.CultureInfo.InvariantCulture);
		return true;
	}

	static public bool GetValue(XmlNode node, string key, out Color value)
	{
		string tempValue;

		if (!GetValue(node, key, out tempValue))
		{
			value.r = 255;
			value.g = 255;
			value.b = 255;
			value.a = 255;
			return false;
		}

		string[] tempFloats = tempValue.Split(',');

		value.r = float.Parse(tempFloats[0], System.Globalization.CultureInfo.InvariantCulture);
		value.g = float.Parse(tempFloats[1], System.Globalization.CultureInfo.InvariantCulture);
		value.b = float.Parse(tempFloats[2], System.Globalization.CultureInfo.InvariantCulture);
		// Alpha is set to 255 whatever the text holds, so only the first three parts are read.
		value.a = 255;

		return true;
	}
}
