// Stand-in for the QuickBooks Online API (not Intuit's code): starts the server for one company from the command line.
using System;
using System.Collections.Generic;
using System.Threading;

namespace QboServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var opts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                opts[args[i]] = args[i + 1];
            }
            string[] need = { "--port", "--realm", "--client-id", "--client-secret", "--access-token", "--refresh-token" };
            int port;
            foreach (string n in need)
            {
                if (!opts.ContainsKey(n) || (n == "--port" && !int.TryParse(opts[n], out port)))
                {
                    Console.Error.WriteLine("usage: QboServer --port P --realm R --client-id C --client-secret S --access-token A --refresh-token T");
                    return 2;
                }
            }
            var server = new QboStandIn(int.Parse(opts["--port"]));
            server.Start();
            server.AddCompany(opts["--realm"], opts["--client-id"], opts["--client-secret"], opts["--access-token"], opts["--refresh-token"]);
            Console.WriteLine("QboServer listening on " + server.BaseUrl);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
