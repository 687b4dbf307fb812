// Runs the Firebase Storage stand-in: dotnet run --project stubs/StorageServer -- <folder> [port]
using System;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: StorageServer <folder> [port]");
            return 2;
        }
        int port = args.Length > 1 ? int.Parse(args[1]) : 8089;
        using var server = new FirebaseStorageServer(args[0], port);
        server.Start();
        Console.WriteLine("Storage stand-in serving " + args[0] + " on http://127.0.0.1:" + port);
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
        stop.Wait();
        return 0;
    }
}
