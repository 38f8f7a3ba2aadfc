// Stand-in for the Ultimate TALMEVIO Control Center, another program that is not in this project:
// the launcher downloads it from the update server's replacement and starts it.
using System;
using System.Reflection;

namespace ControlCenterStandIn
{
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("Ultimate TALMEVIO Control Center stand-in running from " + Assembly.GetEntryAssembly().Location);
        }
    }
}
