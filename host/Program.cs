// The start: stands in for the Unity player. It registers the scenes the game loads, loads "LoginGUI",
// and then takes typed commands on standard input that stand in for touches and the screen.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = null;
		for (int i = 0; i < args.Length - 1; i++)
			if (args[i] == "--data") data = args[i + 1];
		Player.Start(data);
		Console.WriteLine("Type 'help' for the commands.");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Player.Command(line, Console.Out)) break;
		}
		return 0;
	}
}
