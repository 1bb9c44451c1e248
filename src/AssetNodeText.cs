/*
 * Text asset node built on the image node, adding box size, content, font and layout fields with
 * defaults such as a 750 by 100 box and font size 88. BackFromBackUpData, SaveNodeData and
 * ReadNodeData each handle the inherited transform first through the base call, then the text
 * fields. Every value is stored as an XML attribute and read back by the same name, so the save
 * and read lists must stay in step.
 */
using System.Xml;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class AssetNodeText : AssetNodeImage
{
    private float width = 750;
    private float height = 100;
    private string text = "New Text";
    private string font = "Arial";
    /// <summary>
    /// This field has no initializer, so the style starts at FontStyle's zero value, Normal.
    /// </summary>
    private FontStyle theFontStyle;
    private int fontSize = 88;
    private int lineSpace = 1;
    private bool allowRichText = true;
    private TextAnchor alignment = TextAnchor.MiddleCenter;
    private HorizontalWrapMode theHorizontalOverflow = HorizontalWrapMode.Overflow;
    private VerticalWrapMode theVerticalOverflow = VerticalWrapMode.Overflow;
    private Color theColor = Color.white;

    public AssetNodeText()
    {
        // Replaces the image type set by the base constructor; the transform defaults still come
        // from AssetNodeImage.
        _asset_type = AssetType.text;
    }

    public float Width
    {
        get { return width; }
        set { width = value; }
    }

    public float Height
    {
        get { return height; }
        set { height = value; }
    }

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public string Font
    {
        get { return font; }
        set { font = value; }
    }

    public FontStyle TheFontStyle
    {
        get { return theFontStyle; }
        set { theFontStyle = value; }
    }

    public int FontSize
    {
        get { return fontSize; }
        set { fontSize = value; }
    }

    public int LineSpace
    {
        get { return lineSpace; }
        set { lineSpace = value; }
    }
    public bool AllowRichText
    {
        get { return allowRichText; }
        set { allowRichText = value; }
    }
    public TextAnchor Alignment
    {
        get { return alignment; }
        set { alignment = value; }
    }
    public HorizontalWrapMode TheHorizontalOverflow
    {
        get { return theHorizontalOverflow; }
        set { theHorizontalOverflow = value; }
    }
    public VerticalWrapMode TheVerticalOverflow
    {
        get { return theVerticalOverflow; }
        set { theVerticalOverflow = value; }
    }
    public Color TheColor
    {
        get { return theColor; }
        set { theColor = value; }
    }

    public override void BackFromBackUpData(Node node)
    {
        AssetNodeText newNode = node as AssetNodeText;
        // The type is checked before the base call, so a wrong node type logs an error and leaves
        // this node unchanged, transform included.
        if (newNode == null)
        {
            Debug.LogError("wrong type!!");
            return;
        }
        // The base cast cannot fail here, because newNode is an AssetNodeText and therefore an
        // AssetNodeImage.
        base.BackFromBackUpData(node);
        Width = newNode.Width;
        Height = newNode.Height;
        Text = newNode.Text;
        Font = newNode.Font;
        TheFontStyle = newNode.TheFontStyle;
        FontSize = newNode.FontSize;
        LineSpace = newNode.LineSpace;
        AllowRichText = newNode.AllowRichText;
        Alignment = newNode.Alignment;
        TheHorizontalOverflow = newNode.TheHorizontalOverflow;
        TheVerticalOverflow = newNode.TheVerticalOverflow;
        TheColor = newNode.TheColor;
    }

    public override void SaveNodeData(XmlElement xmlnode, XmlDocument doc_)
    {
        base.SaveNodeData(xmlnode, doc_);

        // Floats use the invariant culture, so width 750 is written as "750" in any locale. Bools
        // become "True" or "False", and enums become member names such as "MiddleCenter", which
        // Enum.Parse reads back.
        Attribute[] attributes = new Attribute[]
        {
            new Attribute("width",Width.ToString(CultureInfo.InvariantCulture)),
            new Attribute("height",Height.ToString(CultureInfo.InvariantCulture)),
            new Attribute("text",Text),
            new Attribute("font",Font),
            new Attribute("fontStyle",TheFontStyle.ToString()),
            new Attribute("fontSize",FontSize.ToString()),
            new Attribute("lineSpace",LineSpace.ToString()),
            new Attribute("allowRichText",AllowRichText.ToString()),
            new Attribute("alignment",Alignment.ToString()),
            new Attribute("horizontalOverflow",TheHorizontalOverflow.ToString()),
            new Attribute("verticalOverflow",TheVerticalOverflow.ToString()),
            new Attribute("colorR",TheColor.r.ToString(CultureInfo.InvariantCulture)),
            new Attribute("colorG",TheColor.g.ToString(CultureInfo.InvariantCulture)),
            new Attribute("colorB",TheColor.b.ToString(CultureInfo.InvariantCulture)),
            new Attribute("colorA",TheColor.a.ToString(CultureInfo.InvariantCulture))
        };

        XmlNodeOperate.AddAttributeName(xmlnode, attributes);
    }

    public override void ReadNodeData(XmlElement xml_node)
    {
        base.ReadNodeData(xml_node);

        Width = XmlDataParse.FloatDataParaseValue(xml_node, "width");
        Height = XmlDataParse.FloatDataParaseValue(xml_node, "height");
        Text = XmlDataParse.StringDataParaseValue(xml_node, "text");
        Font = XmlDataParse.StringDataParaseValue(xml_node, "font");
        // Enum.Parse matches member names case-sensitively and throws an ArgumentException on text
        // that names no member.
        TheFontStyle = (FontStyle)System.Enum.Parse(typeof(FontStyle), XmlDataParse.StringDataParaseValue(xml_node, "fontStyle"));
        FontSize = XmlDataParse.IntDataParaseValue(xml_node, "fontSize");
        LineSpace = XmlDataParse.IntDataParaseValue(xml_node, "lineSpace");
        AllowRichText = XmlDataParse.BoolDataParaseValue(xml_node, "allowRichText");
        Alignment = (TextAnchor)System.Enum.Parse(typeof(TextAnchor), XmlDataParse.StringDataParaseValue(xml_node, "alignment"));
        TheHorizontalOverflow = (HorizontalWrapMode)System.Enum.Parse(typeof(HorizontalWrapMode), XmlDataParse.StringDataParaseValue(xml_node, "horizontalOverflow"));
        TheVerticalOverflow = (VerticalWrapMode)System.Enum.Parse(typeof(VerticalWrapMode), XmlDataParse.StringDataParaseValue(xml_node, "verticalOverflow"));
        // Channels are read in the order they are saved: colorR, colorG, colorB, then colorA.
        TheColor = new Color(XmlDataParse.FloatDataParaseValue(xml_node, "colorR"), XmlDataParse.FloatDataParaseValue(xml_node, "colorG")
            , XmlDataParse.FloatDataParaseValue(xml_node, "colorB"), XmlDataParse.FloatDataParaseValue(xml_node, "colorA"));
    }
}
