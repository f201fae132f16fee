// SQL Server 대체(stand-in): 인자로 받은 포트(기본 1433)의 루프백에서 대기한다.
using System;
using System.Threading;

namespace SqlServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 1433;
            new TdsServer(port).Start();
            Console.WriteLine("SQL Server stand-in: 127.0.0.1," + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
