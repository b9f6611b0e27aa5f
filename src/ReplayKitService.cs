/*
 * Wraps iOS screen recording through ReplayKit. StartRecording and StopRecording store the
 * caller's callback and then call ReplayKit. On iPhone, CreateService registers handlers for the
 * native start and stop answers, which arrive as JSON, update isRecording and pass the result and
 * error message to the stored callback. Only the latest callback of each kind is kept.
 */
using System;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Utils;
using LitJson;

public class ReplayKitService : IPlatformService
{
    /// <summary>
    /// Receives whether the native step succeeded, plus the native error message text.
    /// </summary>
    public delegate void ReplayKitCallBack(bool result, string msg);
    
    private ReplayKitCallBack replayKitStopCallBack;
    private ReplayKitCallBack replayKitStartCallBack;

    public ReplayKitService()
    {
    }

    #region

    /// <summary>
    /// Set true only by a successful start answer and false only by a successful stop answer; a
    /// failed answer leaves it as it was.
    /// </summary>
    public bool isRecording { get; set; }

    #endregion

    #region CreateService

    public override void CreateService()
    {
        if (LaunchInfo.bIPhone)
        {
            RegisterHandler("OnStartRecordingCallback", OnStartRecordHandler);
            RegisterHandler("OnStopRecordingCallback", OnStopRecordHandler);
        }

        base.CreateService();
    }

    /// <summary>
    /// The JSON must contain result and errormsg; a parse failure is caught and logged, and then
    /// the stored callback is not called.
    /// </summary>
    private void OnStartRecordHandler(string data)
    {
        try
        {
            JsonData jsonResult = JsonMapper.ToObject(data);
            string result = jsonResult["result"].ToString();
            string errMsg = jsonResult["errormsg"].ToString();
            // A result text that does not parse counts as false.
            bool bResult = LaunchUtils.BoolParse(result, false);
            if (bResult)
            {
                isRecording = true;
            }
            if (replayKitStartCallBack != null)
            {
                replayKitStartCallBack(bResult, errMsg);
            }
        }
        catch (Exception e)
        {
            LogHelper.LogError("ReplayKitService::OnStartRecordHandler = ", e.Message);
        }
    }

    private void OnStopRecordHandler(string data)
    {
        try
        {
            JsonData jsonResult = JsonMapper.ToObject(data);
            string result = jsonResult["result"].ToString();
            string errMsg = jsonResult["errormsg"].ToString();
            bool bResult = LaunchUtils.BoolParse(result, false);
            if (bResult)
            {
                isRecording = false;
            }
            if (replayKitStopCallBack != null)
            {
                replayKitStopCallBack(bResult, errMsg);
            }
        }
        catch (Exception e)
        {
            LogHelper.LogError("ReplayKitService::OnStopRecordHandler = ", e.Message);
        }
    }
    
    #endregion

    #region Interface
    
    public bool IsSupportReplayKit()
    {
        return ReplayKit.IsSupportReplay();
    }
    
    /// <summary>
    /// A new call replaces the previous start callback, so only the latest caller hears the answer.
    /// </summary>
    public void StartRecording(ReplayKitCallBack callBack)
    {
        replayKitStartCallBack = callBack;
        ReplayKit.StartRecording();
    }

    public void StopRecording(ReplayKitCallBack callBack)
    {
        replayKitStopCallBack = callBack;
        ReplayKit.StopRecording();
    }

    public void DiscardRecording()
    {
        ReplayKit.DiscardRecording();
    }

    public void DisplayRecordingContent()
    {
        ReplayKit.DisplayRecordingContent();
    }
    
    #endregion
}
