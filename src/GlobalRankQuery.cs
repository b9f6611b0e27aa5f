/*
 * Sends a VarStore as a text-encoded web post and hands the decoded reply back to a callback.
 * PostRequest encodes the data, appends a line end and a terminating null, converts it to UTF-8
 * bytes and starts the read on a WebStreamLoader. If no loader exists, it creates a GameObject for
 * one. DeocdeMessage then decodes the reply and calls the stored callback.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.Utils;

public class GlobalRankQuery
{
    static OnWebReqCallBack mOnWenRequestCallBack = null;
    public delegate void OnWebReqCallBack(VarStore args, WebLoadStatus eLoadStatus);
    static WebStreamLoader.OnResponseCallBack mOnResponseCallBack;

    public static bool PostRequest(string strUrl, VarStore postData, OnWebReqCallBack onResposne)
    {
        string msg = string.Empty;
        // Only one callback is kept, and each call replaces it, so a reply goes to whichever
        // callback was set last. It is stored before encoding, even when encoding then fails.
        GlobalRankQuery.mOnWenRequestCallBack = onResposne;
        bool bIsSuccess = SysUtils.TextProtocal.EncodeMessage(postData, ref msg);

        if (bIsSuccess)
        {
            msg += "\r\n\0";
            byte[] bPostBuffer = System.Text.Encoding.UTF8.GetBytes(msg);
             
            WebStreamLoader rankLoader = GameObject.FindObjectOfType<WebStreamLoader>();
            if (null == rankLoader)
            {
                GameObject objRank = new GameObject("WebStreamLoader");
                rankLoader = objRank.AddComponent<WebStreamLoader>();
            }
            
            rankLoader.ReadStream(strUrl,bPostBuffer, (WebStreamLoader.OnResponseCallBack)DeocdeMessage);                                                                     
            return true;
        }

        return false;
    }

    public static void DeocdeMessage(string info, WebLoadStatus eLoadStatus)
    {
        if (null != GlobalRankQuery.mOnWenRequestCallBack)
        {
            VarStore args = VarStore.CreateVarStore();
            // The callback runs on every reply with the loader's status, and gets an empty
            // VarStore when the reply text is empty.
            if (!string.IsNullOrEmpty(info))
            {
                bool bDeSuccess = SysUtils.TextProtocal.DeocdeMessage(info, ref args);
            }
            GlobalRankQuery.mOnWenRequestCallBack(args, eLoadStatus);
        }
    }

}
