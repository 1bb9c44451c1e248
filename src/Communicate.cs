/*
 * Relays commands between a native Android host and the player. Incoming JSON strings are parsed
 * into request objects and queued. Update then hands at most one per frame to PlayManager, holding
 * requests back during a page switch and rejecting them while assets load. Player code answers
 * through SendResponse, whose responses are also queued and passed to the Java side one per frame.
 * Player-initiated requests go straight to Java through SendRequest; those with a callback are
 * kept by id until NativeResponse matches the reply, runs the callback with the original request
 * and drops both entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DeJson;
using MiniJSON;
using System;

public class Communicate : MonoBehaviour
{
    /// <summary>
    /// Runs with the request that was originally sent, not with the native reply; the reply only
    /// decides whether it runs.
    /// </summary>
    public delegate void ResponseCallBack(RequestData requestData);
    /// <summary>
    /// Used in the config folder name; with its default of 0, Play targets dataPath +
    /// "/../Config0/".
    /// </summary>
    private int configNumber;
    /// <summary>
    /// Filled together with responseCallBacks in SendRequest and emptied together in
    /// NativeResponse, so a key in one table is expected in the other.
    /// </summary>
    private static Dictionary<string, RequestData> playerRequestNativeList = new Dictionary<string, RequestData>();   //player端是request，native端是response, 该列表实际是源request是列表
    private static Dictionary<string, ResponseCallBack> responseCallBacks = new Dictionary<string, ResponseCallBack>();//响应回调次table(responseId , callback)
    
    /// <summary>
    /// Filled by InvokeNative and drained one item per frame in Update.
    /// </summary>
    private static Queue<RequestData> nativeRequestPlayerQueue = new Queue<RequestData>();//requestQueue基本上是直接给player执行
    /// <summary>
    /// Filled by SendResponse and drained one item per frame in Update, so several responses queued
    /// at once go out over several frames.
    /// </summary>
    private static Queue<Response> playerResponseNativeQueue = new Queue<Response>();

    
    /// <summary>
    /// Builds a play request for page 1, cell 0 of episode diyiji with animation on, and sends it
    /// down the same path as a native call.
    /// </summary>
    public void Play()
    {
        string request = string.Empty;
        string workpath = Application.dataPath;
        string path = workpath + "/../Config" + configNumber + "/";

        request = "{\"id\":\"1\",\"method\":\"play\",\"param\":{\"animation\":true,\"cell\":0,\"ep\":\"diyiji\",\"page\":1,\"src\":\"" + path + "\"}}";
  
        InvokeNative(request);
    }
    public void control(string control)
    {
        string request = string.Empty;

        // The cmd value is spliced in as a quoted JSON string and later turned into a Control by
        // _ControlParamParse.
        request = "{\"id\":\"1\",\"method\":\"control\",\"param\":{\"cmd\":\"" + control + "\"}}";
        InvokeNative(request);
    }
    /// <summary>
    /// 处理endedit.Enter键盘事件
    /// </summary>
    /// <param name="text"></param>
    public void PageIndexInputText_EditEnd(string text)
    {
        // The typed text is spliced in unquoted as the page value, so "5" gives page 5 once
        // _PlayParamParse converts it; all other fields match Play.
        string request = string.Empty;

        string workpath = Application.dataPath;
        string path = workpath + "/../Config" + configNumber + "/";

        request = "{\"id\":\"1\",\"method\":\"play\",\"param\":{\"animation\":true,\"cell\":0,\"ep\":\"diyiji\",\"page\":" + text + ",\"src\":\"" + path + "\"}}";

        InvokeNative(request);
    }

    //小助手通过Activity调用
    public void InvokeNative(string request)
    {
        UnityEngine.Debug.Log("InvokeNative:\treceive data  : " + request);
        // Parsing happens at once, but execution waits for Update, so PlayManager is only called
        // from the frame loop.
        RequestData requestData = JsonParseRequest(request);
        if (requestData != null)
        {
            nativeRequestPlayerQueue.Enqueue(requestData);//放到请求队列，放在update()中处理
        }
    }
 
    
    /// <summary>
    /// Matches a native reply to a player request by id. Replies whose id was never registered,
    /// including replies to requests sent without a callback, are only logged. Code 0 counts as
    /// failure, and the entries are dropped without calling back.
    /// </summary>
    public void NativeResponse(string response)
    {
        UnityEngine.Debug.Log("NativeResponse:\treceive data  : " + response);
        Response responseData = JsonParseResponse(response);
        if (responseData == null)
        {
            return;
        }
        if (!playerRequestNativeList.ContainsKey(responseData.id))
        {
            UnityEngine.Debug.Log("request data not found of response, id:" + responseData.id);
            return;
        }
        if (responseData.code == 0)
        {
            UnityEngine.Debug.Log("request failed, id:" + responseData.id);
            playerRequestNativeList.Remove(responseData.id);
            responseCallBacks.Remove(responseData.id);
            return;
        }
        // The callback runs before the entries are removed, so both tables still hold its id while
        // it runs.
        responseCallBacks[responseData.id].Invoke(playerRequestNativeList[responseData.id]);
        playerRequestNativeList.Remove(responseData.id);
        responseCallBacks.Remove(responseData.id);
    }

    /// <summary>
    /// Each frame sends at most one queued response and then executes at most one queued request.
    /// </summary>
    void Update()
    {
        if (playerResponseNativeQueue.Count > 0)
        {
            Response response = playerResponseNativeQueue.Dequeue();
            _SendResponse(response);
        }
        if (nativeRequestPlayerQueue.Count > 0)
        {
            // Returning here leaves the request queued, so it is tried again on a later frame once
            // the page switch ends; the response step above has already run this frame.
            if(PlayManager.Instance.IsPlayingPageSwitch)
            {
                return;//正在翻页
            }
            RequestData requestData = nativeRequestPlayerQueue.Dequeue();

            // A request that arrives while assets load is dequeued and answered with Failed,
            // AssetsError and "wait", so it is not retried here; the native side has to resend it.
            if (PlayManager.Instance.Assetsplay_state==PlayState.Loading)
            {
                //丢弃
                SendResponse(requestData.id, requestData.method, Code.Failed, Error.AssetsError, "wait");

            }
            else {
                switch (requestData.method)
                {
                    case "play":
                        PlayManager.Instance.Play(requestData);
                        break;
                    case "control":
                        PlayManager.Instance.PlayControl(requestData);
                        break;
                    // setting and screenshot are accepted but have no effect.
                    case "setting":
                        break;
                    case "screenshot":
                        break;
                    default:
                        break;
                }
            }
            
        }
    }

    /// <summary>
    /// Returns a PlayParam, or null when any key is missing or has the wrong type.
    /// </summary>
    private object _PlayParamParse(Dictionary<string, object> param_dictionary)
    {
        try
        {
            // Convert.ToInt64 accepts either the integer or the floating value MiniJSON may
            // produce; for example, page 3 becomes long 3, then string "3", then int 3 for the
            // constructor.
            string page = Convert.ToInt64(param_dictionary["page"]).ToString();
            string cell = Convert.ToInt64(param_dictionary["cell"]).ToString();

            PlayParam play_param = new PlayParam((bool)param_dictionary["animation"], Int32.Parse(cell), param_dictionary["ep"] as string, Int32.Parse(page), param_dictionary["src"] as string);
            return play_param;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("get play param data failed   :" + e);
        }
        return null;
    }

    /// <summary>
    /// Returns a Control built from cmd, or null if cmd is missing.
    /// </summary>
    private object _ControlParamParse(Dictionary<string, object> param_dictionary)
    {
        try
        {
            Control control_param = new Control(param_dictionary["cmd"].ToString());
            return control_param;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("get play param data failed: " + e);
        }
        return null;
    }
    /// <summary>
    /// Returns null when the text is not a JSON object or lacks id or method.
    /// </summary>
    private RequestData JsonParseRequest(string command)
    {
        try
        {
            RequestData requestData = new RequestData();
            Dictionary<string, object> dictionary = Json.Deserialize(command) as Dictionary<string, object>;
            requestData.id = dictionary["id"] as string;
            requestData.method = dictionary["method"] as string;
            // A count above 2 is taken to mean a param key is present; with only id and method,
            // param stays unset.
            if (dictionary.Count > 2)//最后一个key为param 可能为空
            {
                // This raw value is always replaced by the switch below, with either a parsed
                // object or null.
                requestData.param = dictionary["param"];
                switch (requestData.method)
                {
                    case "play":
                        requestData.param = _PlayParamParse(dictionary["param"] as Dictionary<string, object>);
                        break;
                    case "control":
                        requestData.param = _ControlParamParse(dictionary["param"] as Dictionary<string, object>);
                        break;
                    case "setting":
                        requestData.param = null;
                        break;
                    case "screenshot":
                        requestData.param = null;
                        break;
                    default:
                        requestData.param = null;
                        break;
                }
            }
            return requestData;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("数据转换失败..........不能从源类型转换到目标类型 " + e);
            return null;
        }
    }
    /// <summary>
    /// Every key (id, method, code, error, result) must be present; if any is missing, the method
    /// logs and returns null.
    /// </summary>
    private Response JsonParseResponse(string response)
    {
        try
        {
            Response responseData = new Response();
            Dictionary<string, object> dictionary = Json.Deserialize(response) as Dictionary<string, object>;
            responseData.id = dictionary["id"] as string;
            responseData.method = dictionary["method"] as string;
            // Converts through Int64 so that both the long and the double forms of a JSON number
            // end up as an int.
            responseData.code = (int)Convert.ToInt64(dictionary["code"]);
            responseData.error = (int)Convert.ToInt64(dictionary["error"]);
            responseData.result = dictionary["result"] as string;
        
           
            return responseData;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("数据转换失败..........不能从源类型转换到目标类型 " + e);
            return null;
        }
    }



    
    //供player调用发送response
    public static void SendResponse(string id, string method, Code code, Error error, string result)
    {
        UnityEngine.Debug.Log("SendResponse:\tid : " + id + "\trequest_name : " + method + "\tcode : " + code + "\terror : " + error + "  result :  " + result);
        // The response is queued rather than sent here, so the Java call always happens from
        // Update, one response per frame.
        Response response = new Response(id, method, (int)code, (int)error);
        response.result = result;
        playerResponseNativeQueue.Enqueue(response);//放入队列，为了Activity反射只看到一套模式
    }
    /// <summary>
    /// Passes the serialized response to the static Java method playerResponse; the using block
    /// disposes the class handle after each call.
    /// </summary>
    private void _SendResponse(Response response)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("player.PlayerUtility"))
        {
            jc.CallStatic("playerResponse", Serializer.Serialize(response));
        }
    }
    //player主动发送request
    public static void SendRequest(string method, object param, ResponseCallBack callBack = null)//object jsonparam json已经对特殊字符处理了
    {
        RequestData requestData = new RequestData();
        // A fresh GUID keeps each pending request's id distinct, so replies match the right
        // callback.
        requestData.id =Guid.NewGuid().ToString();//系统提供的GUID生成
        requestData.method = method;
        requestData.param = param;
       
        UnityEngine.Debug.Log("SendRequest:\tid : " + requestData.id + "\trequest_name : " + method + "\tall : " + Serializer.Serialize(requestData));
        // Only requests with a callback are remembered; replies to the others are logged as not
        // found in NativeResponse.
        if (callBack != null)
        {
            // The entry is stored before the Java call, so it already exists by the time any reply
            // is handled.
            playerRequestNativeList[requestData.id] = requestData;
            responseCallBacks[requestData.id] = callBack;
        }
        //调用安卓
        using (AndroidJavaClass jc = new AndroidJavaClass("player.PlayerUtility"))
        {
            // Unlike responses, requests go out immediately instead of through a queue.
            jc.CallStatic("playerCmd", Serializer.Serialize(requestData));
        }
    }
}
