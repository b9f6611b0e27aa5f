/*
 * Inspector-serialized settings for one character: a time-scale flag, a turning rate, mirror and
 * autoplay flags, and a public reference to an EventDispatcher controller.
 */
using UnityEngine;

using Civilization.Launch.Event;

namespace Civilization.GameLogic.Scene.Fight
{
    public class CharacterData3D : MonoBehaviour
    {
        [SerializeField]
        public bool ignoreTimeScale;

        //角色转身的斜率，值越大转身速度越快
        [SerializeField]
        public float DireRate = 0.1f;

        //是否镜像
        [SerializeField]
        protected bool mMirror = true;

        [SerializeField]
        public bool autoPlay = true;

        protected float DireChangeLastTime;
        public EventDispatcher controller;

        public bool Mirror { get => mMirror; }
    }
}
