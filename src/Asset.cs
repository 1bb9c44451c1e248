/*
 * Base asset type holding a title read from XML, a resolution and one Unity object. Subclasses
 * override LoadData, Save and Load, while Delete destroys the held object.
 */
using System;
using System.Xml;
using UnityEngine;

[Serializable]
public class Asset
{
    //ref
    private UnityEngine.Object _data;

    public string Title;

    public Vector2 Resolution;

    public UnityEngine.Object Data
    {
        get { return _data; }
        protected set
        {
            _data = value;
            // Unity objects convert to false when null or destroyed, so DataLoaded follows whether
            // a live object is held.
            DataLoaded = value ? true : false;
        }
    }

    public virtual bool DataLoaded { get; protected set; }

    public virtual void LoadData()
    {
    }

    public virtual void Delete()
    {
        GameObject.DestroyImmediate(Data);
        Data = null;
        DataLoaded = false;
    }

    public virtual void Save(XmlElement element, XmlDocument document)
    {
    }

    public virtual void Load(XmlElement element)
    {
        Title = XmlDataParse.StringDataParaseValue(element, "uniqueName");
    }
}
