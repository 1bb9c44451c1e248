/*
 * An asset node whose constructor fixes its asset type to audio.
 */
using UnityEngine;
[System.Serializable]
public class AssetNodeAudio : AssetNode {

    public AssetNodeAudio():base(AssetType.audio){}
}
