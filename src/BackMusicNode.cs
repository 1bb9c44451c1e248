/*
 * Audio asset node at the background-music level; the string constructor sets its asset title, and
 * the other leaves the title empty.
 */
using UnityEngine;

public class BackMusicNode : AssetNodeAudio
{
    #region 构造函数
    public BackMusicNode()
    {
        AssetTitle = string.Empty;
        Level = NodeLevel.backMusic;
    }

    public BackMusicNode(string resource)
    {
        AssetTitle = resource;
        Level = NodeLevel.backMusic;
    }
    #endregion

}
