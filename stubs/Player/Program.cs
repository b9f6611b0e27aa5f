// Stand-in for the host's part of the Unity engine: makes the first scene and runs frames (see README).
public static class PlayerProgram
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
