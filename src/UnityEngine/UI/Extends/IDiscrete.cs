namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A widget that can let go of the textures and sprites it shows, so that the atlases behind
    /// them can be unloaded. Returns true when something was released.
    /// </summary>
    public interface IDiscrete
    {
        bool Discrete();
    }

    /// <summary>
    /// A widget that can show again, from its serialized names, what Discrete released. Returns
    /// true when it took up its names again.
    /// </summary>
    public interface IReconstruct
    {
        bool Reconstruct();
    }
}
