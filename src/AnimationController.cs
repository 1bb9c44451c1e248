/*
 * Computes what an image asset looks like at a given time: which texture to show, plus its
 * position, scale, rotation and alpha. DuringAction starts from the asset's stored properties and
 * walks its actions in child order. Actions not yet started are skipped, finished ones apply their
 * end value through _AfterEnd, and running ones are interpolated through _DuringAction and the
 * generic DuringAction<T>. A later action in the list overwrites the same value from an earlier
 * one. Transfer, scale and transparency target absolute values, while rotations compose each
 * action onto the ones before it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
public class AnimationController {

    /// <summary>
    /// Image assets use their resource as the texture and sequences start on their first frame;
    /// other asset types give a null asset.
    /// </summary>
    public static void DuringAction(AssetNodeImage imageData, float time, out Asset asset, out Vector3 position, out Vector3 scale , out Quaternion quaternion, out float alpha)
    {
        asset = null;
        if (imageData.AssetType == AssetType.image)
        {
            asset = imageData.AssetResource;
        }
        else if (imageData.AssetType == AssetType.sequence)
        {
            asset = (imageData.AssetResource as AssetSequence).Data[0];
        }
        Vector3 _pos = imageData.property.Position;
        Vector3 _scale = imageData.property.Scale;
        Quaternion _quaternion = Quaternion.AngleAxis(imageData.RotateDegree, imageData.RotateAxis);
        float _alpha = imageData.property.Transparency;

        foreach (var action in imageData.Actions)
        {
            // Both boundaries count as running, so an action with Start 1 and Duration 2 is
            // interpolated at time 3 with t equal to 1.
            if (time < action.Start)
                continue;
            else if (time > action.End)
                _AfterEnd(imageData, action, ref asset, time, ref _pos, ref _scale, ref _quaternion, ref _alpha);
            else
                _DuringAction(imageData, action, time, ref asset, ref _pos, ref _scale, ref _quaternion, ref _alpha);
        }

        position = _pos;
        scale = _scale;
        quaternion = _quaternion;
        alpha = _alpha;
    }


    static void _AfterEnd(AssetNodeImage imageData, ActionNode action, ref Asset asset, float time, 
                          ref Vector3 position, ref Vector3 scale , ref Quaternion quaternion, ref float alpha)
    {
        switch (action.Type)
        {
            case ActionType.transfer:
                position.x = action.ImageParams.Position.x;
                position.y = action.ImageParams.Position.y;
                position.z = action.ImageParams.Position.z;
                break;
            case ActionType.scale:
                scale.x = action.ImageParams.Scale.x;
                scale.y = action.ImageParams.Scale.y;
                scale.z = action.ImageParams.Scale.z;
                break;
            case ActionType.rotate:
                // Rotation is cumulative: the base rotation is multiplied by every rotate action
                // in order up to and including this one. With base 0° and actions of 30° and 45°
                // about Z, the result after the second ends is 75° about Z.
                Quaternion q = Quaternion.AngleAxis(imageData.RotateDegree, imageData.RotateAxis);
                var rotateActions = imageData.ActionList(action.Type);
                foreach (var item in rotateActions)
                {
                    q *= Quaternion.AngleAxis(item.ImageParams.RotateDegree, item.ImageParams.RotateAxis);
                    if (item == action) break;
                }
                quaternion.Set(q.x, q.y, q.z, q.w);
                break;
            case ActionType.transparency:
                alpha = action.ImageParams.Transparency;
                break;
            case ActionType.sequence:
                // A finished sequence shows its last frame whatever its Loop setting, or null if
                // it has no frames.
                asset = (imageData.AssetResource as AssetSequence).Data.LastOrDefault();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 动画进行中计算动作参数
    /// </summary>
    /// <param name="action"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    static void _DuringAction(AssetNodeImage imageData, ActionNode action, float time, ref Asset asset,ref Vector3 position, ref Vector3 scale, ref Quaternion quaternion, ref float alpha)
    {
        switch (action.Type)
        {
            case ActionType.transfer:
                        Vector3 position_tmp = DuringAction<Vector3>(time, action, imageData);
                        position.x = position_tmp.x;
                        position.y = position_tmp.y;
                        position.z = position_tmp.z;
                break;
            case ActionType.scale:
                Vector3 scale_tmp = DuringAction<Vector3>(time, action, imageData);
                scale.x = scale_tmp.x;
                scale.y = scale_tmp.y;
                scale.z = scale_tmp.z;
                break;
            case ActionType.rotate:
                Quaternion rotation_tmp = DuringAction<Quaternion>(time, action, imageData);
                quaternion.Set(rotation_tmp.x, rotation_tmp.y, rotation_tmp.z, rotation_tmp.w);
                break;
            case ActionType.transparency:
                alpha = DuringAction<float>(time, action, imageData);
                break;
            case ActionType.sequence:
                asset = DuringAction<AssetTexture>(time, action, imageData);
                break;

            default:
                break;
        }
    }
    

    /// <summary>
    /// 动作进行中控制传入不同的参数
    /// </summary>
    /// <typeparam name="T">仅限: Vector3 or Quaternion or AssetTexture or float</typeparam>
    /// <param name="action"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    static T DuringAction<T>(float time,ActionNode action,AssetNodeImage _data)
    {
        // Fraction of the action elapsed. For Start 2 and Duration 0.5, time 2.25 gives t of 0.5.
        float t = (time - action.Start )/ action.Duration;
        // The interpolation starts from the end value of the previous action of the same type, or
        // from the asset's stored value when there is none.
        ActionNode preAction_ = _data.PreActionOf(action);
        T value = default(T);
        switch (action.Type)
        {
            case ActionType.transfer:
                Vector3 sPos = _data.Position;
                if(preAction_ != null)
                {
                    sPos = preAction_.ImageParams.Position;
                }
                Vector3 vPos = Function.Ease[action.EaseType].Calculate(sPos, action.ImageParams.Position, t);
                try
                {
                    // ChangeType succeeds only when T matches the computed value's type; a
                    // mismatch throws, which is logged and returns default(T).
                    value = (T)Convert.ChangeType(vPos, typeof(T));
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    return default(T);
                }
                break;
            case ActionType.scale:
                Vector3 sSca = _data.Scale;
                if (preAction_ != null)
                {
                    sSca = preAction_.ImageParams.Scale;
                }
                Vector3 vSca = Function.Ease[action.EaseType].Calculate(sSca, action.ImageParams.Scale, t);
                try
                {
                    value = (T)Convert.ChangeType(vSca, typeof(T));
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    return default(T);
                }
                break;
            case ActionType.rotate:
                // The starting rotation composes the base rotation with every rotate action up to
                // and including the previous one, matching what _AfterEnd produces once that
                // action ends.
                Quaternion sRot_ = Quaternion.AngleAxis(_data.RotateDegree, _data.RotateAxis);
                if (preAction_ != null)
                {
                    var preActions = _data.ActionList(action.Type);
                    foreach (var item in preActions)
                    {
                        sRot_ *= Quaternion.AngleAxis(item.ImageParams.RotateDegree, item.ImageParams.RotateAxis);
                        if (item == preAction_) break;
                    }
                }
                // Only this action's angle is eased, from 0 to its degrees about its own axis, and
                // multiplied onto the start rotation.
                sRot_ *= Quaternion.AngleAxis(Function.Ease[action.EaseType].Calculate(0, action.ImageParams.RotateDegree, t), action.ImageParams.RotateAxis);//从上一次变化的角度值开始进行旋转
                try
                {
                    value = (T)Convert.ChangeType(sRot_, typeof(T));
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    return default(T);
                }
                break;
            case ActionType.transparency:
                float sAlpha = _data.Transparency;
                if (preAction_ != null)
                {
                    sAlpha = preAction_.ImageParams.Transparency;
                }
                float vAlpha = Function.Ease[action.EaseType].Calculate(sAlpha, action.ImageParams.Transparency, t);

                try
                {
                    value = (T)Convert.ChangeType(vAlpha, typeof(T));
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    return default(T);
                }
                break;
            case ActionType.sequence:
                // Milliseconds per frame, and the frame index is elapsed milliseconds divided by
                // it. At 10 fps, 350 ms after the start gives 100 ms frames and index 3.
                float framePeriod = 1000 / action.SequenceParams.FPS;
                float currentPeriod = (time - action.Start)*1000;
                int currentIndex = (int)(currentPeriod / framePeriod);
                List<AssetTexture> sheet = (_data.AssetResource as AssetSequence).Data;
                int count_ = sheet.Count;
                // A non-looping sequence past its frame count holds the last frame.
                if(currentIndex >= count_ && action.SequenceParams.Loop == false)
                {
                    try
                    {
                        value = (T)Convert.ChangeType(sheet.LastOrDefault(), typeof(T));
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex);
                        return default(T);
                    }
                }
                else
                {
                    // Looping wraps the index, so index 12 over 10 frames shows frame 2. A
                    // non-looping index still within range is used unchanged.
                    var index = currentIndex % count_;
                    try
                    {
                        value = (T)Convert.ChangeType(sheet[index], typeof(T));
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex);
                        return default(T);
                    }
                }
                break;

            default:
                break;
        }
        return value;
    }
}
