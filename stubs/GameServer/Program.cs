// Stand-in for the game's server: a console program on 127.0.0.1 (see README). It answers the
// gateway's text exchange, the game socket's messages (ClientNet.NetMessage framing) and the chat
// server's from a small in-memory world.
//
// Usage: GameServer [port] [--list PATH] [--min-version VERSION]
//   port           the gateway's port; without it, the port of the first server in the server list
//   --list PATH    the server list (default: src/Resources/ServerList.txt, looked for upwards)
//   --min-version  the lowest client version the gateway lets in (default: any)
using System;
using System.IO;
using System.Threading;

namespace GameServerStandIn
{
    public static class GameServerProgram
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string listPath = null;
            string minVersion = string.Empty;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--list" && i + 1 < args.Length)
                    listPath = args[++i];
                else if (args[i] == "--min-version" && i + 1 < args.Length)
                    minVersion = args[++i];
                else if (!int.TryParse(args[i], out port))
                {
                    Console.Error.WriteLine("usage: GameServer [port] [--list PATH] [--min-version VERSION]");
                    return 2;
                }
            }

            if (listPath == null)
                listPath = FindServerList();
            string serverName = "Local";
            if (listPath != null && File.Exists(listPath))
            {
                // The first server of the list (ServerStateManager's layout: id name ip port ...).
                foreach (string line in File.ReadAllLines(listPath))
                {
                    string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length < 4 || words[0].StartsWith("#"))
                        continue;
                    serverName = words[1];
                    if (port == 0)
                        int.TryParse(words[3], out port);
                    break;
                }
            }
            if (port == 0)
            {
                Console.Error.WriteLine("GameServer: no port given and no server list found");
                return 2;
            }

            GameServer server = new GameServer(serverName, minVersion);
            server.Start(port);
            Console.WriteLine("GameServer: gateway 127.0.0.1:" + server.GatewayPort + ", game 127.0.0.1:" + server.GamePort + ", chat 127.0.0.1:" + server.Chat.Port);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }

        private static string FindServerList()
        {
            string dir = AppContext.BaseDirectory;
            while (!string.IsNullOrEmpty(dir))
            {
                string path = Path.Combine(dir, "src", "Resources", "ServerList.txt");
                if (File.Exists(path))
                    return path;
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return null;
        }
    }
}
