// The start: builds the scene, runs its first frame, then reads typed commands, one a line, from
// standard input until "quit" or the end of input.
using System;
using System.Globalization;

var scene = Scene.Build();
scene.Frame();
Console.WriteLine("Topple. Commands: tap BUTTON, touch left|right|off, tilt X, wait SECONDS, show, quit");
string line;
while ((line = Console.ReadLine()) != null) {
	string[] words = line.Trim().Split(' ', 2);
	string argument = words.Length > 1 ? words[1].Trim() : "";
	Console.WriteLine("> " + line.Trim());
	switch (words[0]) {
		case "tap":
			if (!scene.Tap(argument)) Console.WriteLine("no button " + argument + " can be seen");
			break;
		case "touch":
			scene.Touch(argument);
			break;
		case "tilt":
			scene.Tilt(float.Parse(argument, CultureInfo.InvariantCulture));
			break;
		case "wait":
			scene.Wait(float.Parse(argument, CultureInfo.InvariantCulture));
			break;
		case "show":
			Console.Write(scene.Show());
			break;
		case "quit":
			return;
		case "":
			break;
		default:
			Console.WriteLine("unknown command: " + words[0]);
			break;
	}
}
