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
		string[] array = path.Split(new char[]
		{
			'>'
		});
		XMLNode xmlnode = this;
		XMLNodeList xmlnodeList = null;
		bool flag = false;
		object obj;
		for (int i = 0; i < array.Length; i++)
		{
			if (flag)
			{
				xmlnode = (XMLNode)xmlnodeList[int.Parse(array[i])];
				obj = xmlnode;
				flag = false;
			}
			else
			{
				obj = xmlnode[array[i]];
				if (obj is ArrayList)
				{
					xmlnodeList = (XMLNodeList)obj;
					flag = true;
				}
				else
				{
					return obj;
				}
			}
		}
		if (flag)
		{
			return xmlnodeList;
		}
		return xmlnode;
	}
}
