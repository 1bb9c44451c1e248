/*
 * Reads typed values from attributes of an XML element, one helper per type. Failures are handled
 * differently by type: int gives -1 for a missing or empty attribute, long logs the error and
 * gives 0, and bool logs it and gives true. The float, Vector3 and enum helpers let parse
 * exceptions reach the caller.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class XmlDataParse
{
	public static float FloatDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		// A missing attribute reads as an empty string, which float.Parse rejects; the decimal
		// separator is a dot, whatever the current culture.
		return float.Parse(xml_param.GetAttribute(AttributeName), CultureInfo.InvariantCulture);
	}

	public static int IntDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		string attribute = xml_param.GetAttribute(AttributeName);
		if (string.IsNullOrEmpty(attribute))
		{
			return -1;
		}
		return int.Parse(attribute);
	}

	public static long LongDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		long result = 0L;
		try
		{
			result = long.Parse(xml_param.GetAttribute(AttributeName));
		}
		catch (Exception ex)
		{
			Debug.Log("解析异常:" + ex);
			result = 0L;
		}
		return result;
	}

	public static string StringDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		return xml_param.GetAttribute(AttributeName);
	}

	public static Vector3 Vct3DataParaseValue(XmlElement xml_param)
	{
		return new Vector3(float.Parse(xml_param.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(xml_param.GetAttribute("y"), CultureInfo.InvariantCulture), float.Parse(xml_param.GetAttribute("z"), CultureInfo.InvariantCulture));
	}

	public static bool BoolDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		// Defaults to true, so a missing or unparsable value such as "yes" reads as true.
		bool result = true;
		try
		{
			result = bool.Parse(xml_param.GetAttribute(AttributeName));
		}
		catch (Exception ex)
		{
			Debug.Log("解析异常:" + ex);
		}
		return result;
	}

	public static AudioType AudioTypeDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		return (AudioType)Enum.Parse(typeof(AudioType), xml_param.GetAttribute(AttributeName));
	}

	public static AssetType AssetTypeDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		return (AssetType)Enum.Parse(typeof(AssetType), xml_param.GetAttribute(AttributeName));
	}

	public static ActionType ActionTypeDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		// Enum.Parse is case-sensitive; "transparent" is folded into transparency, so callers see
		// only one of the two.
		ActionType actionType = (ActionType)Enum.Parse(typeof(ActionType), xml_param.GetAttribute(AttributeName));
		if (actionType == ActionType.transparent)
		{
			actionType = ActionType.transparency;
		}
		return actionType;
	}

	public static EaseType EaseTypeDataParaseValue(XmlElement xml_param, string AttributeName)
	{
		return (EaseType)Enum.Parse(typeof(EaseType), xml_param.GetAttribute(AttributeName));
	}
}
