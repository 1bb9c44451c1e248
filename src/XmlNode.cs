/*
 * A hashtable-based XML tree whose values are strings, child XMLNodes or XMLNodeLists, read by
 * '>'-separated paths.
 */
using System;
using System.Collections;
using UnityEngine;

public class XMLNode : Hashtable
{
	public XMLNodeList GetNodeList(string path)
	{
		return this.GetObject(path) as XMLNodeList;
	}

	public XMLNode GetNode(string path)
	{
		return this.GetObject(path) as XMLNode;
	}

	public string GetValue(string path)
	{
		return this.GetObject(path) as string;
	}

	private object GetObject(string path)
	{
		// A segment after a list is an index: "pages>0>title" takes the list under pages, then its
		// first node, then that node's title. A missing key gives null.
		string[] keys = path.Split(new char[]
		{
			'>'
		});
		XMLNode xmlnode = this;
		XMLNodeList xmlnodeList = null;
		bool inList = false;
		object value;
		for (int i = 0; i < keys.Length; i++)
		{
			if (inList)
			{
				xmlnode = (XMLNode)xmlnodeList[int.Parse(keys[i])];
				inList = false;
			}
			else
			{
				value = xmlnode[keys[i]];
				if (value is ArrayList)
				{
					xmlnodeList = (XMLNodeList)value;
					inList = true;
				}
				else
				{
					return value;
				}
			}
		}
		if (inList)
		{
			return xmlnodeList;
		}
		return xmlnode;
	}
}
