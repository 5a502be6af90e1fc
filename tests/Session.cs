using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays steps through the example, as the start does, and keeps what was printed.</summary>
public static class Session
{
    /// <summary>A new session: the steps, then the closing report. Returns all that was printed.</summary>
    public static string Play(params string[] steps)
    {
        return Capture(() => Game.Play(steps));
    }

    /// <summary>More steps in the same session.</summary>
    public static string Then(params string[] steps)
    {
        return Capture(() => { foreach (string step in steps) Game.Step(step); });
    }

    private static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
            output.Write(Game.Report());
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
