/*
 * Models one timed animation step on an asset, along with the parameter objects it carries, and
 * moves both to and from XML attributes. An ActionNode sits under an AssetNode. Its Start and
 * Duration setters ask that parent for limits so actions of the same type stay in sequence, snap
 * the value to 0.05 steps, mark the node modified and make the page recompute its end time. The
 * action type decides which ActionParams subclass GetActionObj creates or saves. Each subclass
 * writes and reads its own attributes on the same XML element as the action. The type must be set
 * before params are created, and the node must be attached before timing is set.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

[Serializable]
public partial class ActionNode: Node
{
    /// <summary>
    /// Step size for snapping start and duration. It is also the smallest duration the Duration
    /// setter allows and the initial duration.
    /// </summary>
    private const float MIN_TIMESCALE = 0.05f;
    /// <summary>
    /// 动作类别
    /// </summary>
    private ActionType _type;
    /// <summary>
    /// 动画类型
    /// </summary>
    public EaseType EaseType;
    /// <summary>
    /// 各种参数，XML中具体的参数节点
    /// </summary>
    ActionParams _action_params;
    /// <summary>
    /// 动作开始时间
    /// </summary>
    float _start;
    /// <summary>
    /// 动作持续时间
    /// </summary>
    float _duration = MIN_TIMESCALE;

    /// <summary>
    /// Leaves the type at its default and the params null; ReadNodeData fills in both later.
    /// </summary>
    public ActionNode() { }
    /// <summary>
    /// Builds fresh default params matching the given type, or null for types such as fades and
    /// zooms that carry no parameters.
    /// </summary>
    public ActionNode(ActionType type){
        _type = type;
        // The type is stored first because GetActionObj switches on it.
        ActionParams = GetActionObj(false);
    }
    /// <summary>
    /// 动作类型
    /// </summary>
    public ActionType Type
    {
        get
        {
            return _type;
        }
    }
    /// <summary>
    /// 获取或设置参数
    /// </summary>
    public ActionParams ActionParams {
        get {
            return _action_params;
        }
        set {
            _action_params = value;
        }
    }
    /// <summary>
    /// 获取图片的参数
    /// </summary>
    public ImageActionParams ImageParams
    {
        // Used by transfer, scale, rotate and transparency actions. `as` yields null when the
        // params belong to another subclass, so callers must use the getter that matches Type.
        get
        {
            return (_action_params as ImageActionParams);
        }
    }
    /// <summary>
    /// 获取音效文件的参数
    /// </summary>
    public AudioActionParams AudioParams
    {
        get
        {
            return (_action_params as AudioActionParams);
        }
    }
    /// <summary>
    /// 获取背景音乐的参数
    /// </summary>
    public MusicActionParams MusicActionParams
    {
        get
        {
            // MusicActionParams derives from AudioActionParams, so the params of a background
            // music action come back from both this getter and AudioParams.
            return (_action_params as MusicActionParams);
        }
    }
    /// <summary>
    /// 获取序列帧的参数
    /// </summary>
    public SequenceActionParams SequenceParams
    {
        get
        {
            return (_action_params as SequenceActionParams);
        }
    }
    /// <summary>
    /// 获取或设置动作开始时间，最小时间<see cref="MIN_TIMESCALE"/>
    /// </summary>
    public float Start
    {
        get
        {
            return _start;
        }
        set
        {
            // The lower limit is the end of the previous action of the same type, or 0. The upper
            // limit is the next one's start minus this duration, or the page maximum minus this
            // duration. Both casts require the node to already sit under an AssetNode.
            float Tmin = (Parent as AssetNode).ActionStartTimeLimitMin(this);
            float Tmax = (Parent as AssetNode).ActionStartTimeLimitMax(this);
            // Adding half a step before dropping the remainder rounds to the nearest 0.05, and the
            // *100 rounding clears float noise. For example, 1.23 becomes 1.255, loses 0.005 and
            // ends as 1.25, while 1.22 becomes 1.245 and ends as 1.2.
            value = Mathf.Clamp(value, Tmin, Tmax) + 0.025f;
            float value_ = Mathf.Round((value - (value % MIN_TIMESCALE)) * 100) / 100;
      
            // An unchanged value returns early, so no modification notice or end-time
            // recomputation fires.
            if (_start == value_)
            {
                return;
            }
            _start = value_;
            DataObserver.Modify(this);
            // Under a BackMusicNode the page end time is left alone; under any other parent the
            // page recomputes its end after each change.
            if(!(Parent is BackMusicNode))
                (Parent as AssetNode).ParentPage.AdjustEndTime();
        }
    }
    /// <summary>
    /// 不受限制的起始值设置
    /// </summary>
    public float UnsafeStart
    {
        get
        {
            return _start;
        }
        set
        {
            // Stores the value exactly as given, with no limits, snapping or unchanged check, yet
            // still notifies and updates the page end time the way Start does.
            _start = value;
            DataObserver.Modify(this);
            if (!(Parent is BackMusicNode))
                (Parent as AssetNode).ParentPage.AdjustEndTime();
        }
    }
    /// <summary>
    /// 获取或设置动作持续时间，最小时间<see cref="MIN_TIMESCALE"/>
    /// </summary>
    public float Duration
    {
        get
        {
            return _duration;
        }
        set
        {
            // Only the upper limit comes from the parent: up to the next same-type action's start,
            // or to the page maximum. The lower limit is MIN_TIMESCALE.
            float Tmax =(Parent as AssetNode).ActionDurationLimitMax(this);
            value = Mathf.Clamp(value, MIN_TIMESCALE, Tmax) + 0.025f;
            // Uses the same nearest-0.05 snapping as Start: 0.08 becomes 0.105 and snaps to 0.1,
            // and 0.07 becomes 0.095 and snaps to 0.05.
            float value_ = Mathf.Round((value - (value % MIN_TIMESCALE)) * 100) / 100;
         
            if (_duration == value_)
            {
                return;
            }
            _duration = value_;
            DataObserver.Modify(this);
			if(!(Parent is BackMusicNode))
            (Parent as AssetNode).ParentPage.AdjustEndTime();
        }
    }
    /// <summary>
    /// 获取结束时间
    /// </summary>
    public float End
    {
        get
        {
            // AssetNode.GetActionEndTime and the animation code use this to tell finished actions
            // from running ones.
            return _start + _duration;
        }
    }
    public override void DetachFromParent()
    {
        // Parent is captured before the base call so the page that held this action can still be
        // told to recompute its end time.
        Node p = Parent;
        base.DetachFromParent();
        (p as AssetNode).ParentPage.AdjustEndTime();
    }

    /// <summary>
    /// 动作在元件动作列表中的物理下表
    /// </summary>
    public int IndexInList
    {
        get
        {
            // Position among the parent's actions of this same type only, in child order, or -1 if
            // not found.
            return (Parent as AssetNode).ActionList(Type).IndexOf(this);
        }
    }
    /// <summary>
    /// 动作在元件动作列表中对应于该动作类型的下标
    /// </summary>
    public int IndexOfType
    {
        // Counts the distinct action types that appear before the first action of this type in the
        // parent's order. For actions scale, transfer, scale, rotate, a rotate action gets 2 and
        // either scale action gets 0.
        get
        {
            List<ActionType> types = new List<ActionType>();
            foreach (var action in (Parent as AssetNode).Actions)
            {
                if (action.Type == Type)
                    break;
                if(types.IndexOf(action.Type) == -1)
                    types.Add(action.Type);
            }
            return types.Count;
        }
    }
    /// <summary>
    /// 获取标志，指示该项能否在页面上显示出来
    /// </summary>
    public bool CanDisplay
    {
        get
        {
            return Type != ActionType.sequence && Type!=ActionType.audio && Type !=ActionType.backmusic;
        }
    }
    /// <summary>
    /// With IsSave true, returns the existing params cast to the class the type expects, or null if
    /// they are another class. With false, builds new default params. Fade, zoom and unlisted types
    /// give null in both modes, so they save and read no parameter attributes.
    /// </summary>
    ActionParams GetActionObj(bool IsSave)
    {
        ActionParams ap = null;
        switch (Type)
        {
            case ActionType.backmusic:
                ap = IsSave ? this.ActionParams as MusicActionParams : new MusicActionParams();
                break;
            case ActionType.audio:
                ap = IsSave ? this.ActionParams as AudioActionParams : new AudioActionParams();
                break;
            case ActionType.sequence:
                ap = IsSave ? this.ActionParams as SequenceActionParams : new SequenceActionParams();
                break;
            case ActionType.transfer:
            case ActionType.scale:
            case ActionType.rotate:
            case ActionType.transparency:
                // New image params start at the origin with unit scale, a Z rotation axis, zero
                // degrees and full opacity.
                ap = IsSave ? this.ActionParams as ImageActionParams : new ImageActionParams(Vector3.zero);
                break;
            case ActionType.fadein:
            case ActionType.fadeout:
                break;
            case ActionType.flipin:
            case ActionType.flipout:
                ap = IsSave ? this.ActionParams as FlipActionParams : new FlipActionParams();
                break;
            case ActionType.fold:
                ap = IsSave ? this.ActionParams as FoldActionParams : new FoldActionParams();
                break;
            case ActionType.shake:
                ap = IsSave ? this.ActionParams as ShakeActionParams : new ShakeActionParams();
                break;
            case ActionType.unfold:
                ap = IsSave ? this.ActionParams as UnfoldActionParams : new UnfoldActionParams();
                break;
            case ActionType.zoomin:
            case ActionType.zoomout:
                break;
            default:
                break;
        }
        return ap;
    }
    /// <summary>
    /// 保存节点数据至xml
    /// </summary>
    /// <param name="xmlnode">xml中的节点</param>
    /// <param name="doc_">节点中的xml文件</param>
    public override void SaveNodeData(XmlElement xmlnode, XmlDocument doc_)
    {
        // Numbers are written with the invariant culture so the decimal separator is a point in
        // every locale; type and easeType are written as enum names.
        XmlNodeOperate.AddAttributeName(xmlnode,
            new Attribute("type", Type.ToString()),
            new Attribute("start", Start.ToString(CultureInfo.InvariantCulture)),
            new Attribute("duration", Duration.ToString(CultureInfo.InvariantCulture)),
            new Attribute("easeType", EaseType.ToString())
            );
        // Parameter attributes go onto the same element as the action's own attributes, not onto a
        // child element.
        ActionParams ap = GetActionObj(true);
        if (ap != null)
        {
            ap.ActionParamsSave(xmlnode, doc_);
        }
    }
    /// <summary>
    /// 从xml中读取数据
    /// </summary>
    /// <param name="xml_node">XML中的节点</param>
    public override void ReadNodeData(XmlElement xml_node)
    {
        base.ReadNodeData(xml_node);
        // The type is set on the field first because GetActionObj below depends on it.
        _type = XmlDataParse.ActionTypeDataParaseValue(xml_node, "type");
        // Start and Duration go through their limiting setters, so the node must already be
        // attached to an AssetNode. Start is set first, so its upper limit uses the duration held
        // before the duration attribute is read.
        Start = XmlDataParse.FloatDataParaseValue(xml_node, "start");
        Duration = XmlDataParse.FloatDataParaseValue(xml_node, "duration");
        EaseType = XmlDataParse.EaseTypeDataParaseValue(xml_node, "easeType");

        // A fresh params object is filled from the element and replaces any previous params; for
        // types without params the field becomes null.
        ActionParams ap = GetActionObj(false);
        if (ap != null)
        {
            ap.ActionParamsRead(xml_node);
        }
        _action_params = ap;
    }
}

/// <summary>
/// xml节点的属性结构体
/// </summary>
[Serializable]
public class Attribute
{
    /// <summary>
    /// Name and value of one XML attribute, passed in batches to XmlNodeOperate.AddAttributeName.
    /// </summary>
    public string AttributeName;
    public string AttributeValue;
    public Attribute(string AttributeName, string value)
    {
        this.AttributeName = AttributeName;
        this.AttributeValue = value;
    }
}

/// <summary>
/// 动作参数基类
/// </summary>
[Serializable]
public class ActionParams
{
    protected string node_name = "Param";

    /// <summary>
    /// The base save and read do nothing, so subclasses with no fields need no attributes.
    /// </summary>
    public ActionParams() { }

    /// <summary>
    /// 保存参数
    /// </summary>
    /// <param name="xmlnode">XML中的节点</param>
    public virtual void ActionParamsSave(XmlElement xmlnode,XmlDocument doc_) { }
    /// <summary>
    /// 读取参数
    /// </summary>
    /// <param name="xml_node">XML中的节点</param>
    public virtual void ActionParamsRead(XmlElement xml_node) { }
}

/// <summary>
/// 图片动作参数
/// </summary>
[Serializable]
public class ImageActionParams : ActionParams
{
    /// <summary>
    /// 图片位置信息
    /// </summary>
    public AssetImageProperty Property = new AssetImageProperty();

    /// <summary>
    /// Both constructors set the same defaults and differ only in the starting position.
    /// </summary>
    public ImageActionParams() {
        Property.Position = Vector3.zero;
        Property.Scale = new Vector3(1, 1, 1);
        Property.Rotation.Axis = new Vector3(0, 0, 1);
        Property.Rotation.Degrees = 0;
        Property.Transparency = 1;
    }
    public ImageActionParams(Vector3 pos) 
    {
        Property.Position = pos;
        Property.Scale = new Vector3(1, 1, 1);
        Property.Rotation.Axis = new Vector3(0, 0, 1);
        Property.Rotation.Degrees = 0;
        Property.Transparency = 1;
    }
    public Vector3 Position
    {
        get
        {
            return Property.Position;
        }
        set
        {
            // Each component is rounded to two decimals by formatting and reparsing, so 1.236 is
            // stored as 1.24. Scale and rotation axis keep full precision.
            value = new Vector3(float.Parse(value.x.ToString("F2")), float.Parse(value.y.ToString("F2")), float.Parse(value.z.ToString("F2")));
            Property.Position = value;
        }
    }
    public Vector3 Scale
    {
        get
        {
            return Property.Scale;
        }
        set
        {
            Property.Scale = value;
        }
    }
    public Vector3 RotateAxis
    {
        get
        {
            return Property.Rotation.Axis;
        }
        set
        {
            Property.Rotation.Axis = value;
        }
    }
    public float RotateDegree
    {
        get
        {
            return Property.Rotation.Degrees;
        }
        set
        {
            Property.Rotation.Degrees = value;
        }
    }
    public float Transparency
    {
        get
        {
            return Property.Transparency;
        }
        set
        {
            Property.Transparency = value;
        }
    }

    /// <summary>
    /// The position is saved under transferX/Y/Z, and all values use the invariant culture.
    /// </summary>
    public override void ActionParamsSave(XmlElement xmlnode, XmlDocument doc_)
    {
        XmlNodeOperate.AddAttributeName(xmlnode,
            new Attribute("transferX", Position.x.ToString(CultureInfo.InvariantCulture)),
            new Attribute("transferY", Position.y.ToString(CultureInfo.InvariantCulture)),
            new Attribute("transferZ", Position.z.ToString(CultureInfo.InvariantCulture)),
            new Attribute("scaleX", Scale.x.ToString(CultureInfo.InvariantCulture)),
            new Attribute("scaleY", Scale.y.ToString(CultureInfo.InvariantCulture)),
            new Attribute("scaleZ", Scale.z.ToString(CultureInfo.InvariantCulture)),
            new Attribute("rotateAxisX", RotateAxis.x.ToString(CultureInfo.InvariantCulture)),
            new Attribute("rotateAxisY", RotateAxis.y.ToString(CultureInfo.InvariantCulture)),
            new Attribute("rotateAxisZ", RotateAxis.z.ToString(CultureInfo.InvariantCulture)),
            new Attribute("rotateDegree", RotateDegree.ToString(CultureInfo.InvariantCulture)),
            new Attribute("transparency", Transparency.ToString(CultureInfo.InvariantCulture))
            );
    }
    /// <summary>
    /// Reading goes through the setters, so the position is rounded to two decimals again and the
    /// degrees are rounded by AssetRotation.
    /// </summary>
    public override void ActionParamsRead(XmlElement xml_node)
    {
        Position = new Vector3(
            XmlDataParse.FloatDataParaseValue(xml_node, "transferX"),
            XmlDataParse.FloatDataParaseValue(xml_node, "transferY"),
            XmlDataParse.FloatDataParaseValue(xml_node, "transferZ")
        );
        Scale = new Vector3(
            XmlDataParse.FloatDataParaseValue(xml_node, "scaleX"),
            XmlDataParse.FloatDataParaseValue(xml_node, "scaleY"),
            XmlDataParse.FloatDataParaseValue(xml_node, "scaleZ")
        );
        RotateAxis = new Vector3(
            XmlDataParse.FloatDataParaseValue(xml_node, "rotateAxisX"),
            XmlDataParse.FloatDataParaseValue(xml_node, "rotateAxisY"),
            XmlDataParse.FloatDataParaseValue(xml_node, "rotateAxisZ")
        );
        RotateDegree = XmlDataParse.FloatDataParaseValue(xml_node, "rotateDegree");
        Transparency = XmlDataParse.FloatDataParaseValue(xml_node, "transparency");
    }
}
/// <summary>
/// 序列帧动作参数
/// </summary>
[Serializable]
public class SequenceActionParams : ActionParams
{
    bool _Loop;
    float _FPS;

    /// <summary>
    /// Defaults to looping at 10 frames per second.
    /// </summary>
    public SequenceActionParams(bool loop=true, float fps=10) {
        Loop = loop;
        FPS = fps;
    }
    public bool Loop
    {
        get
        {
            return _Loop;
        }
        set {
            _Loop = value;
        }
    }
    public float FPS
    {
        get
        {
            return _FPS;
        }
        set {
            // FPS is kept to two decimals. AnimationController divides by it to get the frame
            // period, so 10 fps gives 100 ms per frame.
            _FPS = float.Parse(value.ToString("F2"));
        }
    }

    public override void ActionParamsSave(XmlElement xmlnode, XmlDocument doc_)
    {
        // Loop is written as lowercase true or false.
        XmlNodeOperate.AddAttributeName(xmlnode,
            new Attribute("loop", Loop.ToString().ToLower()),
            new Attribute("fps", FPS.ToString(CultureInfo.InvariantCulture))
            );
    }
    public override void ActionParamsRead(XmlElement xml_node)
    {
        Loop = XmlDataParse.BoolDataParaseValue(xml_node, "loop");
        FPS = XmlDataParse.FloatDataParaseValue(xml_node, "fps");
    }
}
/// <summary>
/// 动画音效参数
/// </summary>
[Serializable]
public class AudioActionParams: ActionParams
{
    AudioType _AudioType;
    string _AudioName;
    float _Volumn, _StartTime;

    /// <summary>
    /// Defaults to an effect with an empty name, full volume and zero start time.
    /// </summary>
    public AudioActionParams(string audioName = "", AudioType audio_type = AudioType.effect) {
        AudioType = audio_type;
        AudioName = audioName;
        Volumn = 1f;
        StartTime = 0;
    }
    public AudioType AudioType
    {
        get
        {
            return _AudioType;
        }
        set {
            _AudioType = value;
        }
    }
    public string AudioName
    {
        get
        {
            return _AudioName;
        }
        set {
            _AudioName = value;
        }
    }       
    public float Volumn
    {
        get
        {
            return _Volumn;
        }
        set {
            // Volume is kept to two decimals, so 0.756 becomes 0.76.
            _Volumn = float.Parse(value.ToString("F2"));
        }
    }
    public float StartTime
    {
        get
        {
            return _StartTime;
        }
        set {
            _StartTime = value;
        }
    }

    public override void ActionParamsSave(XmlElement xmlnode, XmlDocument doc_)
    {
        XmlNodeOperate.AddAttributeName(xmlnode,
            new Attribute("audioType", AudioType.ToString()),
            new Attribute("volume", Volumn.ToString(CultureInfo.InvariantCulture)),
            new Attribute("startTime", StartTime.ToString(CultureInfo.InvariantCulture))
            );
    }
    public override void ActionParamsRead(XmlElement xml_node)
    {
        AudioType = XmlDataParse.AudioTypeDataParaseValue(xml_node, "audioType");
        Volumn = XmlDataParse.FloatDataParaseValue(xml_node, "volume");
        // If reading startTime throws, the start falls back to 0 instead of ending the read.
        try
        {
            StartTime = XmlDataParse.FloatDataParaseValue(xml_node, "startTime");
        }
        catch (Exception)
        {
            StartTime = 0;
        }
    }
}
/// <summary>
/// 翻转动作参数
/// </summary>
[Serializable]
public class FlipActionParams : ActionParams
{
    /// <summary>
    /// Flip actions carry no parameters, so both overrides are empty.
    /// </summary>
    public override void ActionParamsRead(XmlElement xml_node)
    {        
    }
    public override void ActionParamsSave(XmlElement xmlnode, XmlDocument doc_)
    {        
    }
}
/// <summary>
/// 折叠动作参数
/// </summary>
[Serializable]
public class FoldActionParams : ActionParams
{
    /// <summary>
    /// Fold actions carry no parameters.
    /// </summary>
    public override void ActionParamsRead(XmlElement xml_node)
    {
    }
    public override void ActionParamsSave(XmlElement xmlnode, XmlDocument doc_)
    {
    }
}
/// <summary>
/// 震动动作参数
/// </summary>
[Serializable]
public class ShakeActionParams : ActionParams
{
    /// <summary>
    /// Shake actions carry no parameters.
    /// </summary>
    public override void ActionParamsRead(XmlElement xml_node)
    {
    }
    public override void ActionParamsSave(XmlElement xmlnode, XmlDocument doc_)
    {
    }
}
/// <summary>
/// 展开动作参数
/// </summary>
[Serializable]
public class UnfoldActionParams : ActionParams
{
    /// <summary>
    /// Unfold actions carry no parameters.
    /// </summary>
    public override void ActionParamsRead(XmlElement xml_node)
    {
    }
    public override void ActionParamsSave(XmlElement xmlnode, XmlDocument doc_)
    {
    }
}

/// <summary>
/// Audio settings plus start and end page and breaker numbers, all defaulting to 0. The constructor
/// fixes the audio type to background and the name to null.
/// </summary>
[Serializable]
public class MusicActionParams : AudioActionParams
{
    private int _start_page_num, _start_breaker_num, _end_page_num, _end_breaker_num;

    public MusicActionParams(int startPageNum = 0, int startBreakerNum = 0, int endPageNum = 0, int endBreakerNum = 0):base(null,AudioType.background) {
        StartPageNum = startPageNum;
        StartBreakerNum = startBreakerNum;
        EndPageNum = endPageNum;
        EndBreakerNum = endBreakerNum;
    }

    public int StartPageNum
    {
        get {
            return _start_page_num;
        }
        set {
            _start_page_num = value;
        }
    }
    public int StartBreakerNum
    {
        get
        {
            return _start_breaker_num;
        }
        set
        {
            _start_breaker_num = value;
        }
    }
    public int EndPageNum
    {
        get
        {
            return _end_page_num;
        }
        set
        {
            _end_page_num = value;
        }
    }
    public int EndBreakerNum
    {
        get
        {
            return _end_breaker_num;
        }
        set
        {
            _end_breaker_num = value;
        }
    }
    public override void ActionParamsSave(XmlElement xmlnode, XmlDocument doc_)
    {
        // Audio attributes are written first, then the four page and breaker numbers; reading
        // follows the same order.
        base.ActionParamsSave(xmlnode, doc_);
        XmlNodeOperate.AddAttributeName(xmlnode,
            new Attribute("startPageNum", StartPageNum.ToString()),
            new Attribute("startBreakerNum", StartBreakerNum.ToString()),
            new Attribute("endPageNum", EndPageNum.ToString()),
            new Attribute("endBreakerNum", EndBreakerNum.ToString())
            );
    }
    public override void ActionParamsRead(XmlElement xml_node)
    {
        base.ActionParamsRead(xml_node);
        StartPageNum = XmlDataParse.IntDataParaseValue(xml_node, "startPageNum");
        StartBreakerNum = XmlDataParse.IntDataParaseValue(xml_node, "startBreakerNum");
        EndPageNum = XmlDataParse.IntDataParaseValue(xml_node, "endPageNum");
        EndBreakerNum = XmlDataParse.IntDataParaseValue(xml_node, "endBreakerNum");
    }
}
