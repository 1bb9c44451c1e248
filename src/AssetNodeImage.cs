/*
 * Image asset node whose transform and transparency live in one AssetImageProperty, so every
 * wrapper property passes its values through that object's two-decimal rounding. Saving writes the
 * base node data and then these values through ImageActionParams. Reading parses them back from
 * the transferX/Y/Z, scaleX/Y/Z, rotateAxisX/Y/Z, rotateDegree and transparency attributes.
 * BackFromBackUpData copies them from another node.
 */
using System.Xml;
using UnityEngine;

[System.Serializable]
public class AssetNodeImage : AssetNode
{
	public AssetImageProperty property = new AssetImageProperty();
	
	public AssetNodeImage() : base(AssetType.image)
	{
		// These repeat the defaults that AssetImageProperty's own constructor has already set.
		Position = new Vector3(0, 0, 0);
		Scale = new Vector3(1, 1, 1);
		RotateAxis = new Vector3(0, 0, 1);
		RotateDegree = 0;
        Transparency = 1;
    }

	public Vector3 Position
	{
        get
		{
			return property.Position;
		}
		set
		{
			property.Position = value;
		}
	}

	public Vector3 Scale
	{
        get
		{
			return property.Scale;
		}
		set
		{
			property.Scale = value;
		}
	}

	public Vector3 RotateAxis
	{
        get
		{
			return property.Rotation.Axis;
		}
		set
		{
			property.Rotation.Axis = value;
		}
	}

	public float RotateDegree
	{
		get
		{
			return property.Rotation.Degrees;
		}
		set
		{
			property.Rotation.Degrees = value;
		}
	}

	public float Transparency
	{
		get
		{
			return property.Transparency;
		}
		set
		{
            property.Transparency = value;

        }
	}
    
    public override void BackFromBackUpData(Node node)
	{
		base.BackFromBackUpData(node);
		// node must be an AssetNodeImage; otherwise the as-cast yields null and the copies below
		// throw a NullReferenceException.
		AssetNodeImage pNode = node as AssetNodeImage;
        property.Position = pNode.property.Position;
        // Rotation is assigned as a whole and is not rounded like the other three values.
        property.Rotation = pNode.property.Rotation;
        property.Scale = pNode.property.Scale;
        property.Transparency = pNode.property.Transparency;                
	}
    
    public override void SaveNodeData(XmlElement xmlnode, XmlDocument doc_)
	{
        base.SaveNodeData(xmlnode, doc_);
        new ImageActionParams { Property = property }.ActionParamsSave(xmlnode, doc_);
    }

    public override void ReadNodeData(XmlElement xml_node)
	{
        base.ReadNodeData(xml_node);

		// Each assignment goes through the wrapper setters, so values read from XML are rounded to
		// two decimals as well.
		Position = new Vector3(
            XmlDataParse.FloatDataParaseValue(xml_node, "transferX"),
            XmlDataParse.FloatDataParaseValue(xml_node, "transferY"),
            XmlDataParse.FloatDataParaseValue(xml_node, "transferZ"));
		Scale = new Vector3(
            XmlDataParse.FloatDataParaseValue(xml_node, "scaleX"),
            XmlDataParse.FloatDataParaseValue(xml_node, "scaleY"),
            XmlDataParse.FloatDataParaseValue(xml_node, "scaleZ"));
		RotateAxis = new Vector3(
            XmlDataParse.FloatDataParaseValue(xml_node, "rotateAxisX"),
            XmlDataParse.FloatDataParaseValue(xml_node, "rotateAxisY"),
            XmlDataParse.FloatDataParaseValue(xml_node, "rotateAxisZ"));
		RotateDegree = XmlDataParse.FloatDataParaseValue(xml_node, "rotateDegree");
		Transparency = XmlDataParse.FloatDataParaseValue(xml_node, "transparency");
    }
}
