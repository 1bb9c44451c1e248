/*
 * Image node that differs only in its asset type, which its constructor overwrites after the base
 * constructor sets it to image.
 */
using System.Xml;

[System.Serializable]
public class AssetNodeSequence : AssetNodeImage
{
    public AssetNodeSequence()
    {
        _asset_type = AssetType.sequence;
    }

    public override void SaveNodeData(XmlElement xmlnode, XmlDocument doc_)
    {
        base.SaveNodeData(xmlnode, doc_);
    }
}
