/*
 * Starts the stage in the first argument, or stage 1, then prints the screen after each typed line
 * until quit or end of input.
 */
using System;

public static class Program
{
    public static void Main(string[] args) {
        var host = new Host();
        Console.WriteLine(host.Command("stage " + (args.Length > 0 ? args[0] : "1")));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
            Console.WriteLine(host.Command(line));
        }
    }
}
