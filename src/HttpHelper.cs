using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HttpHelper : MonoBehaviour
{
    private static HttpHelper _instance;
    /// <summary>
    /// Instances come from AddComponent in Instance(), which stores the first one created.
    /// </summary>
    private HttpHelper(){ }
    public static HttpHelper Instance()
    {
        if (_instance == null)
        {
            GameObject objHttpHelper = new GameObject();
            objHttpHelper.name = "HttpHelper";
            _instance = objHttpHelper.AddComponent<HttpHelper>();
        }
        return _instance;
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// http get 请求封装
    /// </summary>
    /// <param name="url">链接地址</param>
    /// <param name="back">回调函数</param>
    /// <param name="objback">回调参数</param>
    public void HttpGet(string url, System.Action<bool, string, string> back, string objback = "")
    {
        StartCoroutine(this.GET(url, back, objback));
    }

    /// <summary>
    /// http post 请求封装
    /// </summary>
    /// <param name="url">链接地址</param>
    /// <param name="data">传输数据</param>
    /// <param name="back">回调函数</param>
    /// <param name="objback">回调参数</param>
    public Coroutine HttpPost(string url, byte[] data, System.Action<bool, string, string> back, string objback = "")
    {
        return StartCoroutine(this.POST(url, data, back, objback));
    }
    /// <summary>
    /// 中断http请求
    /// </summary>
    /// <param name="c"></param>
    public void StopHttpRespone(Coroutine c)
    {
        // A request stopped this way never reaches its callback.
        this.StopCoroutine(c);
    }

    /// <summary>
    /// get 请求
    /// </summary>
    /// <returns></returns>
    private IEnumerator GET(string url, System.Action<bool, string, string> back, string objback)
    {
        WWW getData = new WWW(url);
        yield return getData;
        // A non-null error takes the failure path; the warning is logged only when a callback was
        // given.
        if (getData.error != null)
        {
            if (back != null)
            {
                //异步回调函数
                Debug.LogWarning(getData.error);
                back(false, getData.error, objback);
            }
        }
        else
        {
            if (back != null)
            {
                back(true, getData.text, objback);
            } 
        }
        // Released after the callback returns; the callback has already received the text as a
        // string.
        getData.Dispose();
    }

    /// <summary>
    /// post 请求
    /// </summary>
    private IEnumerator POST(string _url, byte[] data, System.Action<bool, string, string> back, string objback)
    {
        // Passing a body makes WWW send a POST.
        WWW postData = new WWW(_url, data);
        yield return postData;
        if (postData.error != null)
        {
            if (back != null)
            {
                //异步回调函数
                Debug.LogWarning(postData.error);
                back(false, postData.error, objback);
            }
        }
        else
        {
            if (back != null)
            {
                back(true, postData.text, objback);
            } 
        }
        postData.Dispose();
    }
}
