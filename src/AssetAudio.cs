/*
 * Audio asset whose clip is fetched by a coroutine run on PlayManager. The callback stores the
 * clip and then forces DataLoaded to true, so it stays false only until the coroutine calls back.
 */
using System.Xml;
using UnityEngine;

[System.Serializable]
public class AssetAudio : Asset
{
    public AudioClip Data
    {
        get { return base.Data as AudioClip; }
        set
        {
            base.Data = value;
            DataLoaded = true;
        }
    }

    public override void LoadData()
    {
        PlayManager.Instance.StartCoroutine(AssetLoader.CoLoadAudio(Title, (audioclip) =>
        {
            Data = audioclip;
        }));
        
    }

    public static AssetAudio Create(XmlElement element)
    {
        var asset = new AssetAudio();
        asset.Load(element);
        return asset;
    }
}
