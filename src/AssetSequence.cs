/*
 * Sequence asset made of texture frames. Load reads the title and then one AssetTexture per frame
 * child element, and loading or deleting is forwarded to every frame.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

[System.Serializable]
public class AssetSequence : Asset
{
    public List<AssetTexture> Data = new List<AssetTexture>();

    public override bool DataLoaded
    {
        get
        {
            // An empty sequence counts as not loaded; otherwise every frame must report loaded, so
            // three frames with one still pending give false.
            return Data.Count > 0 && Data.Find(var => !var.DataLoaded) == null;
        }
    }

    public AssetTexture NewFrame(

        string title_original,

        string title_unique)
    {
        var asset = new AssetTexture();
        asset.Title = title_unique;
        Data.Add(asset);
        return asset;
    }

    public void Clear()
    {
        // Clear destroys each frame's data and drops the frames, while Delete below only destroys
        // the data and keeps the list.
        Data.ForEach(var => var.Delete());
        Data.Clear();
    }

    public override void LoadData()
    {
        Data.ForEach(var => var.LoadData());
    }

    public override void Delete()
    {
        Data.ForEach(var => var.Delete());
    }

    public override void Load(XmlElement element)
    {
        base.Load(element);
        var frames = element.SelectNodes("frame");
        foreach (XmlElement item in frames)
        {
            var asset = new AssetTexture();
            asset.Load(item);
            Data.Add(asset);
        }
    }

    public static AssetSequence Create(XmlElement element)
    {
        var sequence = new AssetSequence();
        sequence.Load(element);
        return sequence;
    }
}
