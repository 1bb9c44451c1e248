/*
 * Drives a RawImage element. InitAssets puts it at the node's start pose, and each Play asks
 * AnimationController for the asset, pose and opacity at a given time and applies them.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetHandlerImage : AssetHandler
{
    RawImage _image;
    RawImage _Image
    {
        get { return _image ?? (_image = GetComponent<RawImage>()); }
    }
    public AssetNodeImage DataImage
    {
        get { return _data; }
    }
    /// <summary>
    /// Assigning a texture swaps it in and resizes the image to the texture's Resolution.
    /// </summary>
    public AssetTexture AssetTexture
    {
        set
        {
            _Image.texture = value.Data;
            _Image.rectTransform.sizeDelta = value.Resolution;
        }
    }

    override public void Playing(float time)
    {
        Asset asset;
        Vector3 pos, scale;
        Quaternion rotaion;
        float transparency = 1;
        AnimationController.DuringAction(DataImage, time, out asset, out pos, out scale, out rotaion, out transparency);

        // A null asset keeps the current texture, so only the pose and opacity change on that
        // call.
        if (asset != null)
        {
            AssetTexture = asset as AssetTexture;
        }
        transform.localPosition = pos;
        transform.localScale = scale;
        transform.localRotation = rotaion;
        transform.GetComponent<CanvasGroup>().alpha = transparency;
    }
    protected override void _InitAssetStartState()
    {
        if (DataImage == null)
        {
            return;
        }
        transform.GetComponent<CanvasGroup>().alpha = DataImage.Transparency;
        transform.localPosition = DataImage.Position;
        transform.localScale = DataImage.Scale;
        // The stored angle in degrees and the stored axis are combined into one rotation.
        transform.localRotation = Quaternion.AngleAxis(DataImage.RotateDegree, DataImage.RotateAxis);
    }
}
