// The start: builds the "Startup" scene and runs the engine stand-in's loop on typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads lines from standard input: a button or key name presses it for one frame, "Horizontal 1" holds an
/// axis, "hold Action 3" holds a button for 3 s (the screen is printed before it is let go), "wait 2" runs 2 s
/// of frames, "click Label" clicks a drawn button. After each line it prints the text on the screen.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--desktop")
            {
                string[] size = args[i + 1].Split('x');
                Screen.Desktop = new Resolution { width = int.Parse(size[0]), height = int.Parse(size[1]), refreshRate = 60 };
            }
            else if (args[i] == "--data")
            {
                Application.persistentDataPath = args[i + 1];
            }
        }
        Debug.Logged += line => Console.WriteLine("  " + line);
        PlayerLoop.SceneBuilder = Scenes.Build;
        Application.loadedLevelName = "Startup";
        PlayerLoop.Build(() => Scenes.Build("Startup"));
        PlayerLoop.Frame();
        Print();
        string line;
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Do(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            Print();
        }
        return 0;
    }

    private static void Do(string[] words)
    {
        if (words.Length == 0)
        {
            PlayerLoop.Frame();
        }
        else if (words[0] == "wait")
        {
            PlayerLoop.Run(Number(words[1]));
        }
        else if (words[0] == "hold")
        {
            Input.Hold(words[1]);
            PlayerLoop.Run(Number(words[2]));
            Print();
            Input.Release(words[1]);
            PlayerLoop.Frame();
        }
        else if (words[0] == "click")
        {
            GUIRecorder.Click(string.Join(" ", words, 1, words.Length - 1));
            PlayerLoop.Frame();
            PlayerLoop.Frame();
        }
        else if (words.Length == 2)
        {
            Input.SetAxis(words[0], Number(words[1]));
            PlayerLoop.Frame();
        }
        else
        {
            Input.Press(words[0]);
            PlayerLoop.Frame();
            PlayerLoop.Frame();
        }
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static void Print()
    {
        Console.WriteLine("[" + Application.loadedLevelName + " t=" + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + "] " + string.Join(" | ", GUIRecorder.Lines));
    }
}
