/*
 * Replays an effect hierarchy each time it is enabled. It resets the curve and UV animations,
 * restarts every particle system and reactivates the direct children.
 */
using UnityEngine;

public class TestT : MonoBehaviour
{
    private NcCurveAnimation[] ncCurAniArr;
    private NcUvAnimation[] ncUvAniArr;
    private ParticleSystem[] particleSysArr;

    void OnEnable()
    {
        particleSysArr = gameObject.GetComponentsInChildren<ParticleSystem>(true);
        ncCurAniArr = gameObject.GetComponentsInChildren<NcCurveAnimation>(true);
        ncUvAniArr = gameObject.GetComponentsInChildren<NcUvAnimation>(true);

        if (ncCurAniArr != null)
        {
            for (int i = 0; i < ncCurAniArr.Length; ++i)
            {
                ncCurAniArr[i].ResetAnimation();
            }
        }

        if (ncUvAniArr != null)
        {
            for (int i = 0; i < ncUvAniArr.Length; ++i)
            {
                ncUvAniArr[i].ResetAnimation();
            }
        }

        for (int i = 0; i < particleSysArr.Length; ++i)
        {
            // Stop followed by Play restarts each system from its beginning, not from where it
            // left off.
            particleSysArr[i].Stop();
            particleSysArr[i].Play();
        }

        // Only direct children are activated. Deeper objects keep their own active flags.
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
