// Stand-in for the game's server: a console program on 127.0.0.1 (see README).
public static class GameServerProgram
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
