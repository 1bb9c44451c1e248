/*
 * Rotation as an axis and an angle, with the angle rounded to two decimals, so 45.678 is stored as
 * 45.68.
 */
using UnityEngine;
[System.Serializable]
public struct AssetRotation
{
    public Vector3 Axis;
    float degrees;
    public float Degrees
    {
        get { return degrees; }
        set { degrees = float.Parse(value.ToString("F2")); }
    }
}
