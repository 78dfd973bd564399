// The host program: starts the app as Android would, then takes one command a line and prints the screen after each.
using System;
using Defiant.Hosting;

using (var host = Host.Start())
{
    Console.WriteLine(host.Screen());
    string line;
    while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    {
        if (line.Trim().Length > 0)
            Console.WriteLine(host.Do(line) + "\n");
    }
}
