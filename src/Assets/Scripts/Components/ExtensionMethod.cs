/*
 * Extension methods that parse strings and LitJson values into numbers and booleans, with fixed
 * fallbacks for empty input. Others overwrite chosen parts of Transform positions and of label,
 * sprite and texture colors, read text or attributes from XML nodes, returning an empty string
 * when a node or attribute is missing, and set one layer on a whole Transform hierarchy. No method
 * shares state with another. The position and color setters copy the struct, change fields and
 * assign it back, because Vector3 and Color are value types returned by copy.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Globalization;
using System.Security.Cryptography;


public static class Extension
{
	/// <summary>
	/// Null or empty gives -1, the same result as parsing "-1". Other text goes to int.Parse, which
	/// uses the current culture and throws on non-numeric input.
	/// </summary>
	public static int ToInt(this string s)
	{
		if (string.IsNullOrEmpty(s)) return -1;

		int intValue;

		intValue = int.Parse(s);

		return intValue;
	}

	/// <summary>
	/// Null or empty gives 0; negative or non-numeric text makes uint.Parse throw.
	/// </summary>
	public static uint ToUInt(this string s)
	{
		if (string.IsNullOrEmpty(s)) return 0;

		uint uintValue;

		uintValue = uint.Parse(s);

		return uintValue;
	}

	public static float ToFloat(this string s)
	{
		if (string.IsNullOrEmpty(s)) return 0;

		float floatValue;

		// With the invariant culture, "1.5" parses as 1.5 whatever the device locale; the double
		// is then narrowed to float.
		floatValue = (float)Convert.ToDouble(s, CultureInfo.InvariantCulture);

		return floatValue;
	}

	public static bool ToBool(this string s)
	{
		// Only the exact strings "1", "true" and "TRUE" give true; anything else, such as "True"
		// or null, gives false.
		if (s == "1" || s == "true" || s == "TRUE")
		{
			return true;
		}
		else if (s == "0" || s == "false" || s == "FALSE")
		{
			return false;
		}
		else
		{
			return false;
		}
	}

	public static int ToInt(this bool b)
	{
		return b ? 1 : 0;
	}

	public static void SetPosition(this Transform t, Vector2 v)
	{
		Vector3 newVector3 = t.position;
		newVector3.x = v.x;
		newVector3.y = v.y;
		t.position = newVector3;
	}

	public static void SetPosition(this Transform t, float x, float y)
	{
		Vector3 newVector3 = t.position;
		newVector3.x = x;
		newVector3.y = y;
		t.position = newVector3;
	}

	public static void SetLocalPosition(this Transform t, Vector2 v)
	{
		Vector3 newVector3 = t.localPosition;
		newVector3.x = v.x;
		newVector3.y = v.y;
		t.localPosition = newVector3;
	}

	public static void SetLocalPosition(this Transform t, float x, float y)
	{
		Vector3 newVector3 = t.localPosition;
		newVector3.x = x;
		newVector3.y = y;
		t.localPosition = newVector3;
	}

	/// <summary>
	/// Unlike SetPosition, these single-axis setters work on localPosition, so the value is
	/// relative to the parent.
	/// </summary>
	public static void SetPosX(this Transform t, float x)
	{
		Vector3 newVector3 = t.localPosition;
		newVector3.x = x;
		t.localPosition = newVector3;
	}

	public static void SetPosY(this Transform t, float y)
	{
		Vector3 newVector3 = t.localPosition;
		newVector3.y = y;
		t.localPosition = newVector3;
	}

	public static void SetPosZ(this Transform t, float z)
	{
		Vector3 newVector3 = t.localPosition;
		newVector3.z = z;
		t.localPosition = newVector3;
	}

	public static void SetAlpha(this UILabel label, float a)
	{
		Color newColor = label.color;
		newColor.a = a;
		label.color = newColor;
	}

	public static void SetAlpha(this UISprite sprite, float a)
	{
		Color newColor = sprite.color;
		newColor.a = a;
		sprite.color = newColor;
	}

	public static void SetAlpha(this SpriteRenderer r, float a)
	{
		Color newColor = r.color;
		newColor.a = a;
		r.color = newColor;
	}

	public static void SetAlpha(this UITexture r, float a)
	{
		Color newColor = r.color;
		newColor.a = a;
		r.color = newColor;
	}

	/// <summary>
	/// Because of ref this, the caller's Color variable is changed in place, and alpha keeps its
	/// old value.
	/// </summary>
	public static void SetRGB(ref this Color c, float r, float g, float b)
	{
		c.r = r;
		c.g = g;
		c.b = b;
	}

	public static void SetColorWithoutAlpha(ref this Color c, Color newColor)
	{
		c.r = newColor.r;
		c.g = newColor.g;
		c.b = newColor.b;
	}

	public static string GetInnerValue(this XmlDocument xml, string key)
	{
		XmlNode xn = xml.SelectSingleNode(key);

		if (xn == null)
		{
			return string.Empty;
		}

		return xn.InnerText;
	}

	/// <summary>
	/// key is an XPath query run from xml. A missing node logs an error, while a missing attribute
	/// returns an empty string with no log.
	/// </summary>
	public static string GetAttrValue(this XmlNode xml, string key, string attrKey)
	{
		XmlNode xn = xml.SelectSingleNode(key);

		if (xn == null)
		{
			Debug.LogError("GetAttrValue fail - key:" + key);
			return string.Empty;
		}

		XmlAttribute xa = xn.Attributes[attrKey];

		if (xa == null)
		{
			return string.Empty;
		}

		return xa.Value;
	}

	public static string GetAttrValue(this XmlNode node, string key)
	{
		XmlAttribute xa = node.Attributes[key];

		if (xa == null)
		{
			return string.Empty;
		}

		return xa.Value;
	}

	public static string GetInnerValue(this XmlNode node, string key)
	{
		// The XPath query runs twice, once to test for the node and once to read its text.
		if (node.SelectSingleNode(key) == null)
		{
			Debug.LogWarning("GetInnerValue fail - key:" + key + ", node : " + node.OuterXml);
			return string.Empty;
		}

		return node.SelectSingleNode(key).InnerText;
	}

	/// <summary>
	/// Enumerating a Transform yields its direct children, so this recursion reaches every
	/// descendant depth-first.
	/// </summary>
	public static void ChangeLayersRecursively(this Transform trans, int layer)
	{
		trans.gameObject.layer = layer;

		foreach (Transform child in trans)
		{
			ChangeLayersRecursively(child, layer);
		}
	}

	public static int ToInt(this LitJson.JsonData jData)
	{
		if (jData == null)
		{
			return -1;
		}

		string val = jData.ToString();

		return int.Parse(val);
	}

	public static bool ToBool(this LitJson.JsonData jData)
	{
		if (jData == null)
		{
			return false;
		}

		string val = jData.ToString();

		// bool.Parse accepts "true" in any letter case, unlike the string ToBool above, and throws
		// on "1".
		return bool.Parse(val);
	}
}
