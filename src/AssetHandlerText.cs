/*
 * Drives a Text element. The start state copies size, pose, opacity and the text settings from the
 * node onto the components, and each Play applies the pose and opacity that AnimationController
 * computes for the given time.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetHandlerText : AssetHandler
{
    /// <summary>
    /// Fetches the Text component on every access instead of caching it.
    /// </summary>
    Text TheText
    {
        get { return transform.GetComponent<Text>(); }
    }
    /// <summary>
    /// The "as" cast gives null when the stored node is not an AssetNodeText, and then start-state
    /// setup returns early.
    /// </summary>
    public AssetNodeText DataText
    {
        get { return _data as AssetNodeText; }
    }

    public override void Playing(float time)
    {
        Asset asset;
        Vector3 pos, scale;
        Quaternion rotaion;
        float transparency = 1;
        // The returned asset is not applied here, so the text content stays as it was set at
        // start.
        AnimationController.DuringAction(DataText, time, out asset, out pos, out scale, out rotaion, out transparency);
        transform.localPosition = pos;
        transform.localScale = scale;
        transform.localRotation = rotaion;
        transform.GetComponent<CanvasGroup>().alpha = transparency;
    }
    protected override void _InitAssetStartState()
    {
        if (DataText == null)
        {
            return;
        }
        transform.GetComponent<CanvasGroup>().alpha = DataText.Transparency;
        transform.localPosition = DataText.Position;
        transform.localScale = DataText.Scale;
        transform.localRotation = Quaternion.AngleAxis(DataText.RotateDegree, DataText.RotateAxis);
        (transform as RectTransform).sizeDelta = new Vector2(DataText.Width, DataText.Height);

        TheText.text = DataText.Text;
        TheText.fontStyle = DataText.TheFontStyle;
        TheText.fontSize = DataText.FontSize;
        TheText.lineSpacing = DataText.LineSpace;
        TheText.supportRichText = DataText.AllowRichText;
        TheText.alignment = DataText.Alignment;
        TheText.horizontalOverflow = DataText.TheHorizontalOverflow;
        TheText.verticalOverflow = DataText.TheVerticalOverflow;
        TheText.color = DataText.TheColor;
    }
}
