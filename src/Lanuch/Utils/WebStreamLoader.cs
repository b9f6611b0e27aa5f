/*
 * Both ReadStream overloads build a UnityWebRequest and pass it to the Read coroutine, which polls
 * it once per frame, disposes it and reports a status and text through a small lambda that adapts
 * the result to the caller's delegate. The GET overload hands back the URL and VarStore it was
 * given so the caller can match replies to requests. Because StartCoroutine runs on this
 * component, its GameObject must stay active until the reply; destroying it stops the coroutine
 * and the callback never fires.
 */
using System.Collections;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.Networking;

namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// Fetches text from the web services: a GET, or a POST of a body, whose reply text and load
    /// status reach the callback on the main thread. A reply that has not come in 10 seconds
    /// counts as timed out.
    /// </summary>
    public class WebStreamLoader : MonoBehaviour
    {
        public const float TIMEOUT_SECONDS = 10f;

        public delegate void OnResponseCallBack(string info, WebLoadStatus eLoadStatus);

        public delegate void OnStreamCallBack(string strUrl, WebLoadStatus eLoadStatus, string strContent, VarStore varStore);

        public void ReadStream(string strUrl, OnStreamCallBack callBack, VarStore varStore)
        {
            // UnityWebRequest.Get sets up a download buffer, so Read can take the reply as text.
            StartCoroutine(Read(UnityWebRequest.Get(strUrl), (status, text) =>
            {
                if (callBack != null)
                {
                    callBack(strUrl, status, text, varStore);
                }
            }));
        }

        public void ReadStream(string strUrl, byte[] postData, OnResponseCallBack callBack)
        {
            // postData goes out as the raw body through UploadHandlerRaw, and
            // DownloadHandlerBuffer keeps the reply for Read.
            UnityWebRequest request = new UnityWebRequest(strUrl, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(postData));
            StartCoroutine(Read(request, (status, text) =>
            {
                if (callBack != null)
                {
                    callBack(text, status);
                }
            }));
        }

        private IEnumerator Read(UnityWebRequest request, System.Action<WebLoadStatus, string> done)
        {
            // realtimeSinceStartup ignores Time.timeScale, so a paused game still times out.
            float start = Time.realtimeSinceStartup;
            request.SendWebRequest();
            while (!request.isDone)
            {
                // Checked once per frame while the request runs, so the timeout fires on the first
                // frame past 10 seconds; a request that finishes before that frame leaves the loop
                // normally.
                if (Time.realtimeSinceStartup - start > TIMEOUT_SECONDS)
                {
                    request.Dispose();
                    done(WebLoadStatus.WLS_TIMEOUT, string.Empty);
                    yield break;
                }
                yield return null;
            }
            // HTTP status codes of 400 and above set isHttpError, so e.g. a 404 arrives as
            // WLS_ERROR with empty text and its body discarded.
            bool failed = !string.IsNullOrEmpty(request.error) || request.isNetworkError || request.isHttpError;
            string text = failed || request.downloadHandler == null ? string.Empty : request.downloadHandler.text;
            // The text is read before Dispose, since the download buffer goes with the request.
            request.Dispose();
            done(failed ? WebLoadStatus.WLS_ERROR : WebLoadStatus.WLS_SUCCESS, text);
        }
    }
}
