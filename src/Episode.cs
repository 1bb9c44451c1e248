/*
 * Episode node that carries a screen orientation, maps it to fixed screen dimensions, and reads it
 * back from the theScreenType XML attribute.
 */
using System;
using System.Xml;

[Serializable]
public class Episode : Node
{
    //screen
    public enum ScreenType
    {
        Horizontal,
        Vertical
    }

    ScreenType theScreenType = ScreenType.Vertical;

    public Episode()
    {
        
    }

    public ScreenType TheScreenType
    {
        get { return theScreenType; }
        set { theScreenType = value; }
    }

    public float ScreenWidth
    {
        get
        {
            // Vertical gives a width of 750 and horizontal gives 1334; height below swaps the
            // pair, so orientation only exchanges the two sides.
            switch (TheScreenType)
            {
                case ScreenType.Vertical:
                    return 750f;

                case ScreenType.Horizontal:
                    return 1334f;

                default:
                    return 750f;

            }
        }
    }

    public float ScreenHeight
    {
        get
        {
            switch (TheScreenType)
            {
                case ScreenType.Vertical:
                    return 1334f;

                case ScreenType.Horizontal:
                    return 750f;

                default:
                    return 1334f;

            }
        }
    }

    public override void ReadNodeData(XmlElement xml_node)
    {
        base.ReadNodeData(xml_node);

        string screenType = XmlDataParse.StringDataParaseValue(xml_node, "theScreenType");
        // An empty value falls back to Vertical; otherwise Enum.Parse needs an exact,
        // case-sensitive enum name and throws ArgumentException on anything else.
        if (string.Empty == screenType)
        {
            TheScreenType = ScreenType.Vertical;
        }
        else
        {
            TheScreenType = (ScreenType)Enum.Parse(typeof(ScreenType), screenType);
        }
    }
}
