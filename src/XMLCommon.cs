/*
 * Names the files, roots and nodes of the project list, episode list and episode XML, and opens
 * those files, creating any that is missing.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;

public class XMLCommon
{
	public static readonly string ProjectListXMLFileName = "ProjectList.xml";

	public static readonly string ProjectListXMLRootName = "ProjectList";

	public static readonly string ProjectListXMLNodeName = "Project";

	public static readonly string EpisodeListXMLFileName = "EpisodeList.xml";

	public static readonly string EpisodeListXMLRootName = "EpisodeList";

	public static readonly string EpiposeListXMLNodeName = "Episode";

	public static readonly string EpisodeXMLFileName = "Episode.xml";

	public static readonly string EpisodeXMLRootName = "episode";

	public static readonly string PagesNodeName = "pages";

	public static readonly string PagesBreakName = "breakers";

	public static readonly string AssetsNodeName = "assets";

	public static readonly string ActionsNodeName = "actions";

	public static readonly string FramesNodeName = "frames";

	public static readonly string FrameNodeName = "frame";

	public static readonly string BackMusicNodeName = "backMusics";

	public static readonly string ImportAssetsNodeName = "importAssets";

	public static readonly string OtherImportAssetsNodeName = "otherAssets";

	public static XmlDocument CreateXml(string xmlDirectory, string rootName)
	{
		// Writes an XML declaration and an empty root whose version attribute comes from
		// DataManage.Instance.VersionString, and saves to disk before returning.
		XmlDocument xmlDocument = new XmlDocument();
		XmlNode newChild = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
		XmlElement xmlElement = xmlDocument.CreateElement(rootName);
		xmlElement.SetAttribute("version", DataManage.Instance.VersionString);
		xmlDocument.AppendChild(newChild);
		xmlDocument.AppendChild(xmlElement);
		xmlDocument.Save(xmlDirectory);
		return xmlDocument;
	}

	public static XmlDocument GetXml(string xmlDirectory, string rootName)
	{
		XmlDocument xmlDocument = null;
		try
		{
			xmlDocument = new XmlDocument();
			xmlDocument.Load(xmlDirectory);
		}
		catch (FileNotFoundException)
		{
			// Only a missing file is created, as an empty document with the given root; an
			// unparsable or unreadable one keeps its data and the exception reaches the caller.
			xmlDocument = XMLCommon.CreateXml(xmlDirectory, rootName);
		}
		return xmlDocument;
	}
}
