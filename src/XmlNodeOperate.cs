/*
 * Creates a child element with attributes and appends it to a given parent, or sets attributes on
 * an existing element.
 */
using System;
using System.Xml;
using UnityEngine;

public class XmlNodeOperate
{
	public static XmlElement CreateParamNode(XmlElement _save_xml_node, XmlDocument _doc_, string node_name, string AttributeName = null, params Attribute[] param)
	{
		XmlElement xmlElement = _doc_.CreateElement(node_name);
		// Optional AttributeName is stored under "attributeName"; param entries follow, and a
		// repeated name keeps its last value because SetAttribute overwrites.
		if (!string.IsNullOrEmpty(AttributeName))
		{
			xmlElement.SetAttribute("attributeName", AttributeName);
		}
		for (int i = 0; i < param.Length; i++)
		{
			xmlElement.SetAttribute(param[i].AttributeName, param[i].AttributeValue);
		}
		_save_xml_node.AppendChild(xmlElement);
		return xmlElement;
	}

	public static void AddAttributeName(XmlElement _save_xml_node, params Attribute[] param)
	{
		for (int i = 0; i < param.Length; i++)
		{
			_save_xml_node.SetAttribute(param[i].AttributeName, param[i].AttributeValue);
		}
	}
}
