/*
 * Checks every command-line step before running any. On the first unknown step it prints the step
 * list and returns 1; otherwise it plays all steps, prints the report and returns 0.
 */
using System;

/// <summary>
/// The start: dotnet run --project example -- STEP...
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        foreach (string step in args)
        {
            if (!Game.IsValid(step))
            {
                Console.WriteLine("unknown step: " + step);
                Console.WriteLine("steps: " + Game.StepList);
                return 1;
            }
        }
        Game.Play(args);
        Console.WriteLine();
        Console.Write(Game.Report());
        return 0;
    }
}
