namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Sits on the root of an effect that is shown again and again (from a pool or a panel):
    /// ResetEffect plays its particle systems over from the start.
    /// </summary>
    [AddComponentMenu("UI/Extends/EffectWatcher")]
    public class EffectWatcher : MonoBehaviour
    {
        public void ResetEffect()
        {
            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>(true);
            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleSystems[i].Clear(true);
                particleSystems[i].Play(true);
            }
        }
    }
}
