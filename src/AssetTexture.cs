/*
 * Texture asset. Load reads the title plus width and height into Resolution, and LoadData fetches
 * the texture by title through a coroutine on PlayManager, storing it when the callback runs.
 */
using System.Xml;
using UnityEngine;

[System.Serializable]
public class AssetTexture : Asset
{
    public Texture2D Data
    {
        get { return base.Data as Texture2D; }
        private set { base.Data = value; }
    }

    public override void LoadData()
    {
        PlayManager.Instance.StartCoroutine(AssetLoader.CoLoadTexture(Title, (texture) =>
        {
            // The base setter sets DataLoaded from whether the texture is a live Unity object.
            Data = texture;
        }));
        
    }

    public override void Load(XmlElement element)
    {
        base.Load(element);
        Resolution = new Vector2(XmlDataParse.FloatDataParaseValue(element, "width"), XmlDataParse.FloatDataParaseValue(element, "height"));
    }

    public static AssetTexture Create(XmlElement element)
    {
        var texture = new AssetTexture();
        texture.Load(element);
        return texture;
    }
}
