/*
 * Plays a video clip loaded through the asset helper onto a RawImage, with a back button that ends
 * playback early. AddComponet must run first, because InitData uses the VideoPlayer and button it
 * fetches. InitData then prepares the clip, and Prepared starts playback once preparation
 * completes. Completion can come from EndReached, the back button or the frame check in Update.
 * Each path calls the delegates registered with AddPlayCompleteDel with the stored VarStore, then
 * OnDestroy clears them.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

// 视频播放 辅助类
// 1,播放本地视频
// 2,播放上线视频
public class VideoPlayerHelper : MonoBehaviour
{
    public delegate void VideoComplete(VarStore var);

    public RawImage image;
    public Button mBackBtn;
    public VideoPlayer vPlayer;
    public AudioSource source;

    public VideoComplete mComplete;

    VarStore mVar;

    void Start()
    {

    }

    /// <summary>
    /// 添加UI组件
    /// </summary>
    /// <param name="fimage"></param>
    /// <param name="fBackBtnTransfom"></param>
    public void AddComponet(RawImage fimage, Transform fBackBtnTransfom)
    {
        image = fimage;
        mBackBtn = fBackBtnTransfom.GetComponent<Button>();
        // The Button, VideoPlayer and AudioSource all come from the same transform, and audio
        // track 0 is routed to that AudioSource.
        vPlayer = fBackBtnTransfom.GetComponent<VideoPlayer>();
        source = fBackBtnTransfom.GetComponent<AudioSource>();
        vPlayer.SetTargetAudioSource(0, source);
    }

    /// <summary>
    /// 初始化参数
    /// </summary>
    /// <param name="videoPath"></param>
    public void InitData(string videoPath)
    {
        VideoClip videoClip = Helper.Asset.LoadAsset<VideoClip>(videoPath, null);
        if (videoClip != null)
        {
            // Recording the frame here is what lets Update start working. When the clip is not
            // found it stays -1, so Update stays idle and no completion delegate is ever called.
            mStartFrameCount = Time.frameCount;
            vPlayer.clip = videoClip;
            vPlayer.prepareCompleted += Prepared;
            vPlayer.loopPointReached += EndReached;
            vPlayer.Prepare();
            mBackBtn.onClick.AddListener(OnClickBack);
            // Parks the back button 500 units above its parent's origin until playback has run a
            // few frames.
            SetUIActive(false);
        }
        else
        {
            LogHelper.LogWarning("InitData() cannot find video path!:" + videoPath);
        }
    }

    void SetUIActive(bool isShow)
    {
        if (isShow)
        {
            // Set once and never cleared, so Update moves the button back only the first time.
            mIsRightPos = true;
            mBackBtn.transform.localPosition = Vector3.zero;
        }
        else
        {
            mBackBtn.transform.localPosition = new Vector3(0, 500f, 0);
        }
    }

    bool mBeginUpdate = false;
    bool mIsRightPos = false;
    int mStartFrameCount = -1;
    void Update()
    {
        // Waits until more than five frames have passed since InitData. Example: a start at frame
        // 100 begins checking at frame 106.
        if (!mBeginUpdate && mStartFrameCount != -1 && Time.frameCount - mStartFrameCount > 5)
        {
            mBeginUpdate = true;
        }
        if (mBeginUpdate && vPlayer.isPlaying)
        {
            if (!mIsRightPos)
            {
                SetUIActive(true);
            }
            // A non-looping clip stops on its last frame, so its natural end comes through
            // EndReached; this check covers a frame index at or past frameCount while playing.
            // Either way mComplete is called and then cleared, so the callback runs only once.
            if (vPlayer.frame >= (long)vPlayer.frameCount)
            {
                Debug.LogWarning("vPlayer.frame :" + vPlayer.frame + "  vPlayer.frameCount:" + vPlayer.frameCount);
                if (mComplete != null)
                {
                    mComplete(mVar);
                }
                OnDestroy();
            }
        }
    }

    /// <summary>
    /// 销毁
    /// </summary>
    public void OnDestroy()
    {
        // Unity also calls OnDestroy when the component is destroyed. Called directly here, it
        // only clears the delegates and the back listener and leaves the component alive.
        RemovePlayComplete();
        mBackBtn.onClick.RemoveListener(OnClickBack);
    }

    public void AddPlayCompleteDel(VideoComplete fComplete, VarStore var)
    {
        // Delegates are combined, but mVar keeps only the latest value, and every delegate
        // receives it.
        mComplete += fComplete;
        mVar = var;
    }

    void RemovePlayComplete()
    {
        mComplete = null;
    }

    void EndReached(VideoPlayer player)
    {
        // loopPointReached fires at each loop end, so a looping clip never completes here.
        if (player.isLooping)
        {
            return;
        }
        if (mComplete != null)
        {
            mComplete(mVar);
        }
        OnDestroy();
    }

    void OnClickBack()
    {
        if (mComplete != null)
        {
            mComplete(mVar);
        }
        OnDestroy();
    }

    void Prepared(VideoPlayer player)
    {
        // player is vPlayer, whose texture is shown now that preparation is complete.
        image.texture = vPlayer.texture;
        player.Play();
        Debug.LogWarning(" Prepared  is play:" + vPlayer.frame + "  vPlayer.frameCount:" + vPlayer.frameCount);
    }

}
