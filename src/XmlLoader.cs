/*
 * Loads an episode XML document and turns its elements into a Node tree. ReadXml loads the file
 * synchronously, keeps the root element for GetRootElement and then calls back. ParseRecursively
 * walks child elements named after NodeLevel values: pages hold assets, assets hold nested assets
 * and actions, and actions hold backMusic elements.
 */
using System;
using System.Xml;

public class XMLLoader
{
	private static Node _current_data;

	private static XmlElement _docElement;

	public static XmlElement GetRootElement()
	{
		return XMLLoader._docElement;
	}

    public static void ReadXml(string xmlUrl, Action callback)
    {
        XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(xmlUrl);
            XMLLoader._docElement = xmlDocument.DocumentElement;
            callback();
    }

    public static void ParseOtherAssets(XmlElement root)
    {
    }

	public static void ParseRecursively(NodeLevel level, XmlElement xmlRootElement, Node parent)
	{
		XmlNodeList xmlNodeList;
		try
		{
			// level.ToString() serves as the XPath, selecting children named page, asset, action
			// or backMusic. Any query failure, including a null xmlRootElement, ends the call with
			// nothing added.
			xmlNodeList = xmlRootElement.SelectNodes(level.ToString());
		}
		catch (Exception)
		{
			return;
		}
		foreach (XmlElement xmlElement in xmlNodeList)
		{
			Node node = null;
			switch (level)
			{
			case NodeLevel.page:
				node = new PageNode();
				parent.AddChild(node, NodeLevel.page);
				node.ReadNodeData(xmlElement);
				xmlNodeList = xmlElement.SelectNodes(XMLCommon.AssetsNodeName);
				if (xmlNodeList.Count >= 0)
				{
					XMLLoader.ParseRecursively(level + 1, xmlNodeList[0] as XmlElement, node);
				}
				break;
			case NodeLevel.asset:
			{
				// type must name an AssetType exactly; otherwise Enum.Parse throws and stops the
				// whole parse.
				AssetType assetType = (AssetType)Enum.Parse(typeof(AssetType), XmlDataParse.StringDataParaseValue(xmlElement, "type"));
				switch (assetType)
				{
				case AssetType.image:
					node = new AssetNodeImage();
					break;
				case AssetType.sequence:
					node = new AssetNodeSequence();
					break;
				case AssetType.audio:
					node = new AssetNodeAudio();
					break;
				case AssetType.text:
					node = new AssetNodeText();
					break;
				default:
					node = new AssetNodeImage();
					break;
				}
				// A nested asset joins the enclosing asset's ParentPage, which keeps that page's
				// list flat, while Parent still points at the enclosing asset.
				if (parent is AssetNode)
				{
					(parent as AssetNode).ParentPage.AddChild(node, NodeLevel.max);
					node.Parent = parent;
				}
				else
				{
					parent.AddChild(node, NodeLevel.max);
				}
				node.ReadNodeData(xmlElement);
				XMLLoader.ParseRecursively(level, xmlElement, node);
				xmlNodeList = xmlElement.SelectNodes(XMLCommon.ActionsNodeName);
				if (xmlNodeList.Count > 0)
				{
					XMLLoader.ParseRecursively(level + 1, xmlNodeList[0] as XmlElement, node);
				}
				break;
			}
			case NodeLevel.action:
				node = new ActionNode();
				parent.AddChild(node, NodeLevel.max);
				node.ReadNodeData(xmlElement);
				// level + 1 is backMusic, so backMusic elements directly inside an action become
				// its children.
				XMLLoader.ParseRecursively(level + 1, xmlElement, node);
				break;
			case NodeLevel.backMusic:
				node = new BackMusicNode();
				parent.AddChild(node, NodeLevel.max);
				node.Level = NodeLevel.backMusic;
				node.ReadNodeData(xmlElement);
				// Parsing at action level attaches action elements inside a backMusic element to
				// it.
				XMLLoader.ParseRecursively(NodeLevel.action, xmlElement, node);
				break;
			}
		}
	}
}
