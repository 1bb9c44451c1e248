/*
 * Keeps a list of assets built from the child elements of an XML node, answers lookups by title,
 * and reports whether every asset's data has loaded. Load(XmlElement) only creates the entries,
 * and Load() then asks each entry to load its data. Unload deletes each entry's data but keeps the
 * entries, while Clear also empties the list. Load(XmlElement) appends to the entries from earlier
 * calls unless Clear ran first.
 */
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// 页面或背景音乐的资源集合，由importAssets节点读入
/// </summary>
[Serializable]
public class AssetManager
{
    private List<Asset> _assets = new List<Asset>();

    public Asset this[string title]
    {
        get
        {
            // Gives the first asset with that title, or null when none matches.
            return _assets.Find(var => var.Title == title);
        }
    }

    /// <summary>
    /// 所有资源是否加载完成
    /// </summary>
    public bool Loaded
    {
        get
        {
            // TrueForAll is true for an empty list, so no assets counts as loaded.
            return _assets.TrueForAll(var => var.DataLoaded);
        }
    }

    public void Load(XmlElement importAssets)
    {
        foreach (XmlElement element in importAssets.SelectNodes("*"))
        {
            switch (XmlDataParse.AssetTypeDataParaseValue(element, "type"))
            {
                case AssetType.image:
                    _assets.Add(AssetTexture.Create(element));
                    break;
                case AssetType.sequence:
                    _assets.Add(AssetSequence.Create(element));
                    break;
                case AssetType.audio:
                    _assets.Add(AssetAudio.Create(element));
                    break;
                // Elements of any other type are skipped.
                default:
                    break;
            }
        }
    }

    public void Load()
    {
        _assets.ForEach(var => var.LoadData());
    }

    public void Unload()
    {
        _assets.ForEach(var => var.Delete());
    }

    public void Clear()
    {
        Unload();
        _assets.Clear();
    }
}
