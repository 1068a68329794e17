using System;
using System.Reflection;
using System.Globalization;
using UnityEngine;
using Xunit;
public class ScratchTests : EngineTest
{
    [Fact]
    public void Tour()
    {
        typeof(GameController).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Load("01. Digging 101");
        PlayerLoop.Frame();
        Input.Press("Action");
        PlayerLoop.Run(2.5f);
        string log = "";
        foreach (string line in System.IO.File.ReadAllLines("/tmp/tour.txt"))
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "wait") PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            else if (words[0] == "hold") { Input.Hold(words[1]); PlayerLoop.Run(float.Parse(words[2], CultureInfo.InvariantCulture)); Input.Release(words[1]); PlayerLoop.Frame(); }
            else if (words.Length == 2) { Input.SetAxis(words[0], float.Parse(words[1], CultureInfo.InvariantCulture)); PlayerLoop.Frame(); }
            else { Input.Press(words[0]); PlayerLoop.Frame(); PlayerLoop.Frame(); }
            Transform p = GameObject.FindGameObjectWithTag("Player").transform;
            log += "> " + line + "  @" + p.position + " fwd" + p.forward + "\n   " + Screen() + "\n";
        }
        Assert.True(false, log);
    }
}
