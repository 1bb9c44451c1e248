/*
 * Stores an image's position, scale, rotation and transparency. The Position, Scale and
 * Transparency setters round each float to two decimals by formatting it with "F2" and parsing it
 * back in the same culture, so 1.236 is kept as 1.24. Rotation is a public field and is stored
 * without rounding.
 */
using System;

[Serializable]
public class AssetImageProperty
{
    private UnityEngine.Vector3 position;
    private UnityEngine.Vector3 scale;
    public AssetRotation Rotation;
    private float transparency;  //透明度

    /// <summary>
    /// Defaults are set through the setters: the origin, unit scale, zero degrees about the z axis
    /// and transparency 1.
    /// </summary>
    public AssetImageProperty()
    {
        Position = new UnityEngine.Vector3(0, 0, 0);
        Scale = new UnityEngine.Vector3(1, 1, 1);
        Rotation = new AssetRotation();
        Rotation.Axis =  new UnityEngine.Vector3(0, 0, 1);
        Rotation.Degrees = 0;
        Transparency = 1;
    }

    public UnityEngine.Vector3 Position
    {
        get { return position; }
        set
        {
            value = new UnityEngine.Vector3(float.Parse(value.x.ToString("F2")) , float.Parse(value.y.ToString("F2")), float.Parse(value.z.ToString("F2")));
            position = value;
        }
    }

    public UnityEngine.Vector3 Scale
    {
        get { return scale; }
        set
        {
            value = new UnityEngine.Vector3(float.Parse(value.x.ToString("F2")), float.Parse(value.y.ToString("F2")), float.Parse(value.z.ToString("F2")));
            scale = value;
        }
    }

    public float Transparency
    {
        get { return transparency; }
        set { transparency = float.Parse(value.ToString("F2")); }
    }
}
