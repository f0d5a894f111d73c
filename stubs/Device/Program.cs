// The phone's console: one command a line on standard input, the screen printed at start and after each command.
using System;
using ZalbeRio.Device;

using (var phone = new Phone())
{
    phone.Start();
    Console.WriteLine(phone.Run("show"));
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        if (line.Trim().Length == 0 || line.TrimStart().StartsWith("//", StringComparison.Ordinal))
        {
            continue;
        }

        Console.WriteLine("> " + line.Trim());
        Console.WriteLine(phone.Run(line));
        if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
        {
            break;
        }
    }
}
