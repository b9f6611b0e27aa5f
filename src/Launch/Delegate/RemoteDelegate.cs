/*
 * Declares callback types for asset loading, events, serializer loading, pathfinding and coroutine
 * control; none of them carries logic of its own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Civilization.Lanuch.XML;
using Civilization.Launch.Interface;
namespace Civilization.Launch.Delegate
{
    public delegate void AniamtionEventDelegate(string strEffectGroupID);

    /// <summary>
    /// This type and the next both take params object[], so a caller may pass any number of
    /// arguments; the receiver gets them as one array and must cast each element itself.
    /// </summary>
    public delegate void LoadAssetCallback(params object[] args);

    public delegate void LoadCallback(params object[] param);

    public delegate void OnActionCallback();

    public delegate void OnAnimationCurveLoaded(string strClassifyName, string strCurverName, AnimationCurve cuver);

    public delegate void OnAssetLoaded(string strFileName, UnityEngine.Object oAsset);

    public delegate void OnBubbleEventHandler(BubbleEventBase bEvent);

    public delegate void OnBundleCacheConfigCallBack();

    /// <summary>
    /// When invoked through this type without the flag, forceDistroy is true.
    /// </summary>
    public delegate void OnDestroyEffect(GameObject o, bool forceDistroy = true);

    public delegate void OnGuiEvent(GameObject sender, object param);

    public delegate void OnNetSystemEvent(VarStore varStore);

    public delegate void OnResourceConfigCallBack();

    public delegate void OnResourceLoadCallBack(string filename, UnityEngine.Object o, AssetCallback assetcall, VarStore varStore);

    public delegate void OnSerializerLoaded(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore);

    /// <summary>
    /// Unlike the other event callbacks here, this one returns an int.
    /// </summary>
    public delegate int OnSystemEvent(VarStore varStore);

    public delegate void OnTriggleEvent(VarStore varStore);

    public delegate void OnUIWidgetAtlasAllLoaded(GameObject oGo, params object[] args);

    public delegate void OnWidgetLoadedAll(GameObject oPanel);

    public delegate void PathFindCallBack(List<Vector3> paths);

    /// <summary>
    /// This type and the next match the shapes of MonoBehaviour's StartCoroutine(IEnumerator) and
    /// StopCoroutine(Coroutine), so those methods can be assigned to them directly.
    /// </summary>
    public delegate Coroutine StartCoroutine(IEnumerator routine);

    public delegate void StopCoroutine(Coroutine routine);
}
