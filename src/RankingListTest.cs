/*
 * Defines data shapes for a ranking server's JSON and a generic coroutine that sends any request
 * object as a JSON POST to the configured host. Post serializes the request with LitJson, waits
 * for the reply and hands the caller a status code together with the parsed response. On success
 * the code is 0. On failure the response is left at its default value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;
using System.Text;
using UnityEngine.Networking;
using System;

public class RankingListTest : MonoBehaviour
{
    /// <summary>
    /// The ranking server's address, the setting RankingHostUrl of the channel config.
    /// </summary>
    private static string hostUrl
    {
        get { return AlralioAppTool.cfg.GetAppConfig("RankingHostUrl", string.Empty); }
    }

    public class RspUserRank
    {
        public string status;
        public string name;
        public int recordValue;
        public int rank;
        public int code;
        public string userId;
        public int recordType;
        public int timestamp;
    }

    public class Rsp
    {
        public string status;
        public int code;
    }

    public class Record
    {
        public string name;
        public int recordValue;
        public int recordType;
        public string userId;
        public int timestamp;
    }

    public class RspTop
    {
        public string status;
        public int code;
        public List<Record> top;
    }

    public class ReqUserRecord
    {
        public string userId;
        public string name;
        public int recordType;
        public int recordValue;
        public int timestamp;
    }

    public class RspUserRecord
    {
        public string status;
        public int rank;
        public int code;
    }

    /// <summary>
    /// Must be run as a coroutine, for example through StartCoroutine, because the result arrives
    /// only after SendWebRequest finishes. onRsp is called exactly once per completed request.
    /// </summary>
    public static IEnumerator Post<Req, Rsp>(string route, Req jsonReq, System.Action<int, Rsp> onRsp)
    {
        var url = hostUrl + route;
        var bodyRaw = Encoding.UTF8.GetBytes(LitJson.JsonMapper.ToJson(jsonReq));

        var www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);

        www.downloadHandler = new DownloadHandlerBuffer();
        www.uploadHandler = new UploadHandlerRaw(bodyRaw);
        // The timeout is in seconds, so a request that takes longer than five seconds is aborted.
        www.timeout = 5;
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError)
        {
            onRsp(-1, default(Rsp));
        }
        else if (www.isHttpError)
        {
            // The HTTP status is negated so that it cannot be confused with success. For example,
            // a 404 reply gives a code of -404.
            onRsp(-(int)www.responseCode, default(Rsp));
        }
        else
        {
            Debug.Log(route + " : " + "[" + www.responseCode + "]" + www.downloadHandler.text);
            int code = 0;
            var rsp = default(Rsp);
            try
            {
                rsp = LitJson.JsonMapper.ToObject<Rsp>(www.downloadHandler.text);
            }
            catch (System.Exception e)
            {
                Debug.Log("json file is invalid: " + e.Message);
                // A body that LitJson cannot map still reaches onRsp, with this code and a default
                // response.
                code = -10000;
            }
            onRsp(code, rsp);
        }
        // Releases the request and its handlers once the callback has returned.
        www.Dispose();
    }

    void Awake()
    {
    }
}
