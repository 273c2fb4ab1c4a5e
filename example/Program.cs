using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: runs the engine's start step, builds the scene from the level file named on the
/// command line, and plays it on typed commands, a letter each: w a s d move, r resets the room,
/// q holds Escape until the game quits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Engine.Start(typeof(PlayerController).Assembly);
        Scene scene = new Scene(File.ReadAllLines(args[0]));
        Console.Write(scene.Report());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            foreach (char command in line)
            {
                if (command == 'q')
                {
                    scene.Quit();
                    Console.WriteLine("quit");
                    return;
                }
                string button = command switch { 'w' => "Up", 'a' => "Left", 's' => "Down", 'd' => "Right", 'r' => "Reset", _ => null };
                if (button == null) continue;
                scene.Press(button);
                Console.WriteLine($"> {command}");
                Console.Write(scene.Report());
            }
        }
    }
}
