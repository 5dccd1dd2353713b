// Stand-in for the game's web backend (the PHP services that CalvinorBackendSO names); not the real backend.
// Usage: Backend [port]   (default 8080) - listens on http://127.0.0.1:<port>/Services/ until killed.
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        BackendServer.Start(port);
        Console.WriteLine("Backend stand-in listening on http://127.0.0.1:" + port + "/Services/");
        Thread.Sleep(Timeout.Infinite);
    }
}
