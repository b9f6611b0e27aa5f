/*
 * An asset that snapshots AudioSource settings so a sound's setup can be stored and reapplied.
 * CopyFrom reads every listed setting from a source into the fields. CopyTo writes the same
 * settings back onto a source. The two methods copy the same set of properties, so a field added
 * to one should be added to the other.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Civilization.Launch.Binders
{
    /// <summary>
    /// 一条音乐的基本信息
    /// 注意：当添加新的属性，手动添加AudioSource的属性，请把赋值函数处理！
    /// </summary>
    public class SoundClip : ScriptableObject
    {
        /// <summary>
        /// 音乐/音效的路径
        /// </summary>

        public AudioClip audioClip;
        /// <summary>
        /// 输出的混频器组
        /// </summary>
        public AudioMixerGroup Output;
        /// <summary>
        /// 是否静音
        /// </summary>
        public bool mute;
        /// <summary>
        /// 是否忽略AudioEffects
        /// </summary>
        public bool bypassEffects;
        /// <summary>
        /// 是否忽略AudioListenerEffects
        /// </summary>
        public bool bypassListenerEffects;
        /// <summary>
        /// 是否忽略AudioReverbZones
        /// </summary>
        public bool bypassReverbZones;
        /// <summary>
        /// 是否播放声音创建
        /// </summary>
        public bool playOnAwake;
        /// <summary>
        /// 是否循环
        /// </summary>
        public bool loop;
        /// <summary>
        /// 优先级0-256(最高)，0 优先级最高（控制着哪个音效失去播放），256 优先级最低，默认是128
        /// </summary>
        [Range(0, 256)]
        public int priority;
        /// <summary>
        /// 是否音量0-1
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float volume;

        /// <summary>
        /// 0-1之间造成3D效果。值越大3D效果越大，在旋转摄像机的时候声音的左右声道的变化越明显。如果为0则判定为2D音效，1则为3D音效
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float spatialBlend;

        /// <summary>
        /// -3-3      0.0f 就肯定会失调的，正常，2.0f为高调，-1为低调，一般是用播放速度的绝对值来影响的，负数则反向播放   有和没有有一点点区别，就是高低调的区别
        /// </summary>
        [Range(-3.0f, 3.0f)]
        public float pitch;
        /// <summary>
        /// 0-1.1   0    代表非线性的衰减，刚开始处于最大声，然后快速衰减到0，1代表线性衰减，0.2左右比较合适，声音逐渐变小，最后慢慢的听不见了
        /// </summary>
        [Range(0.0f, 1.1f)]
        public float reverbZoneMix;

        /// <summary>
        /// -1-1       0 左声道 1为右声道，-1位左声道
        /// </summary>
        [Range(-1.0f, 1.0f)]
        public float StereoPan;

        /// <summary>
        /// 0-5       0级为在某个3D视角上播放声音的明显的音调变化
        /// </summary>
        [Range(0.0f, 5.0f)]
        public float dopplerLevel;

        /// <summary>
        /// 0-360 ，表示声音随空间变化，这个参数不知道有和没有，变化不大  0 回字向外散，形成个3D的圈圈
        /// </summary>
        [Range(0.0f, 360.0f)]
        public float spread;

        /// <summary>
        /// 声音随听的人距离远近变化的方式，可以自己编辑声音大小变化的曲线
        /// </summary> 
        public AudioRolloffMode VolumeRolloff;
        /// <summary>
        /// 声音最小的距离
        /// </summary> 
        public float minDistance;
        /// <summary>
        /// 声音最大的距离
        /// </summary>
        public float maxDistance;

        /// <summary>
        /// 逆向赋值，记得先创建文件后才赋值，否则引用会丢失
        /// </summary>
        /// <param name="audioSource"></param>
        public void CopyFrom(AudioSource audioSource)
        {
            // Without a source or a clip, nothing is copied and the asset keeps all of its earlier
            // values.
            if (audioSource == null || audioSource.clip == null)
                return;
            //处理文件中无字段引用呢
            audioClip = audioSource.clip;
            // Every field below comes straight from the matching AudioSource property. StereoPan
            // maps to panStereo and VolumeRolloff maps to rolloffMode.
            Output = audioSource.outputAudioMixerGroup;
            loop = audioSource.loop;
            playOnAwake = audioSource.playOnAwake;
            StereoPan = audioSource.panStereo;
            spatialBlend = audioSource.spatialBlend;
            bypassEffects = audioSource.bypassEffects;
            bypassListenerEffects = audioSource.bypassListenerEffects;
            bypassReverbZones = audioSource.bypassReverbZones;
            dopplerLevel = audioSource.dopplerLevel;
            spread = audioSource.spread;
            priority = audioSource.priority;
            mute = audioSource.mute;
            minDistance = audioSource.minDistance;
            maxDistance = audioSource.maxDistance;
            VolumeRolloff = audioSource.rolloffMode;
            reverbZoneMix = audioSource.reverbZoneMix;
            pitch = audioSource.pitch;
            volume = audioSource.volume;
        }

        /// <summary>
        /// 从文件唤出来的参数赋值到audioSource
        /// </summary>
        /// <param name="audioSource"></param>
        public void CopyTo(AudioSource audioSource)
        {
            // A missing target returns at once.
            if (audioSource == null)
            {
                return;
            }

            //这里必须判空
            if (audioClip == null)
            {
                // When the asset has no clip, the target is left completely unchanged, including
                // its non-clip settings.
                return;
            }

            // Assigns the clip first, then the routing, and then the playback and 3D settings
            // field by field, mirroring CopyFrom.
            audioSource.clip = audioClip;
            audioSource.outputAudioMixerGroup = Output;
            audioSource.loop = loop;
            audioSource.playOnAwake = playOnAwake;
            audioSource.panStereo = StereoPan;
            audioSource.spatialBlend = spatialBlend;
            audioSource.bypassEffects = bypassEffects;
            audioSource.bypassListenerEffects = bypassListenerEffects;
            audioSource.bypassReverbZones = bypassReverbZones;
            audioSource.dopplerLevel = dopplerLevel;
            audioSource.spread = spread;
            audioSource.priority = priority;
            audioSource.mute = mute;
            audioSource.minDistance = minDistance;
            audioSource.maxDistance = maxDistance;
            // The stored rolloff mode is written back onto rolloffMode.
            audioSource.rolloffMode = VolumeRolloff;
            audioSource.reverbZoneMix = reverbZoneMix;
            audioSource.pitch = pitch;
            // Volume is written last. Like every line here, it overwrites whatever value the
            // source already had.
            audioSource.volume = volume;
        }
    }
}
