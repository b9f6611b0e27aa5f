namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// The events a frame animation raises to its listeners: finished, paused, at its key frame,
    /// and at a frame with a sound (the same numbers as SpriteAnimation's).
    /// </summary>
    public enum EventKey
    {
        finishedEvent = 95001,
        pauseEvent = 95002,
        eventKey = 95003,
        soundEvent = 95004,
    }
}
