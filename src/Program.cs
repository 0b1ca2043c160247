/*
 * Starts the connector's internet check and waits for Enter, keeping the process alive.
 */
using System;

namespace InternetConnection
{
    class Program
    {
        static void Main(string[] args)
        {
            var connector = new Connector();
            connector.StartInternetCheck();
            Console.ReadLine();
        }
    }
}
