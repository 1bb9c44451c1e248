/*
 * Base class for UI elements driven by a timeline. The static Play and InitAssets pass a call to
 * every handler in a list, and subclasses override Playing and _InitAssetStartState, which do
 * nothing here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class AssetHandler : UIBehaviour
{
    RectTransform _asset_rect;
    protected AssetNodeImage _data;

    public static void Play(List<AssetHandler> AssetHandlerList, float time)
    {
        foreach (var asset in AssetHandlerList)
        {
            asset.Playing(time);
        }
    }
    public static void InitAssets(List<AssetHandler> AssetHandlerList)
    {
        foreach (var asset in AssetHandlerList)
        {
            asset._InitAssetStartState();
        }
    }
    virtual public void Playing(float time)
    {

    }
    virtual protected void _InitAssetStartState()
    {

    }

    /// <summary>
    /// Looks up the RectTransform on first read and caches it for later reads.
    /// </summary>
    public RectTransform _AssetRect
    {
        get
        {
            if (_asset_rect == null)
            {
                _asset_rect = GetComponent<RectTransform>();
            }
            return _asset_rect;
        }
    }

    public AssetNodeImage Data
    {
        set { _data = value; }
    }
}
