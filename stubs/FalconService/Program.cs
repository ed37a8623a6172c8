// Stand-in for the service: starts Service at the address that the command line gives.
using System;
using System.IO;
using System.Threading;

namespace FalconService
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono FalconService.exe http://127.0.0.1:8085/api/");
                Environment.Exit(2);
            }
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceData.xml");
            new Service(args[0], data).Start();
            Console.WriteLine("Stand-in service listening at " + args[0] + " with the accounts of " + data);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
