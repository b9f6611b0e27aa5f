// Stand-in for the iOS screen-recording plugin (ReplayKit). This machine has no screen recorder: the
// plugin reports no support, and the recording calls are accepted with no callback.
public static class ReplayKit
{
    public static bool IsSupportReplay() { return false; }
    public static void StartRecording() { }
    public static void StopRecording() { }
    public static void DiscardRecording() { }
    public static void DisplayRecordingContent() { }
}
