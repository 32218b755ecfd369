using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Runs the built game as a child process through its host, as a player would: commands on
/// standard input, the screen read back from what `screen` prints.
/// </summary>
public sealed class GameProcess : IDisposable
{
	public readonly string DataDir;
	readonly Process process;
	readonly bool ownsData;

	public class Item
	{
		public float X, Y, W, H;
		public string What;
		public float CX { get { return X + W / 2; } }
		public float CY { get { return Y + H / 2; } }
		public override string ToString() { return X + " " + Y + " " + W + " " + H + " " + What; }
	}

	public GameProcess(string dataDir = null, int seed = 1)
	{
		ownsData = dataDir == null;
		DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\" --data \"" + DataDir + "\" --seed " + seed);
		psi.RedirectStandardInput = psi.RedirectStandardOutput = psi.RedirectStandardError = true;
		psi.WorkingDirectory = AppContext.BaseDirectory;
		process = Process.Start(psi);
		process.ErrorDataReceived += delegate(object s, DataReceivedEventArgs e) { if (e.Data != null) lock (Errors) Errors.Add(e.Data); };
		process.BeginErrorReadLine();
	}

	public readonly List<string> Errors = new List<string>();

	public void Send(string command) { process.StandardInput.WriteLine(command); }

	public void Wait(int frames) { Send("wait " + frames); }

	/// <summary>The screen's lines, as the host prints them.</summary>
	public List<string> ScreenLines()
	{
		Send("screen");
		List<string> lines = new List<string>();
		string line;
		while ((line = process.StandardOutput.ReadLine()) != null && line != "--")
			lines.Add(line);
		return lines;
	}

	public List<Item> Screen()
	{
		List<Item> items = new List<Item>();
		foreach (string line in ScreenLines()) {
			string[] p = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length < 5 || p[0] == "tiles")
				continue;
			Item i = new Item();
			i.X = float.Parse(p[0], CultureInfo.InvariantCulture);
			i.Y = float.Parse(p[1], CultureInfo.InvariantCulture);
			i.W = float.Parse(p[2], CultureInfo.InvariantCulture);
			i.H = float.Parse(p[3], CultureInfo.InvariantCulture);
			i.What = line.Substring(line.IndexOf(p[4], 20, StringComparison.Ordinal));
			items.Add(i);
		}
		return items;
	}

	public Item Find(string what)
	{
		return Screen().FirstOrDefault(i => i.What.Contains(what));
	}

	public bool Shows(string what) { return Find(what) != null; }

	/// <summary>Taps the centre of the first element whose description holds the text.</summary>
	public void Tap(string what, int settleFrames = 5)
	{
		Item i = Find(what);
		Assert.True(i != null, "not on screen: " + what + "\n" + string.Join("\n", ScreenLines()));
		Tap(i.CX, i.CY, settleFrames);
	}

	public void Tap(float x, float y, int settleFrames = 5)
	{
		Send(string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", x, y));
		Wait(settleFrames);
	}

	/// <summary>The screen centre of grid tile (x, y), from the tiles line of the screen.</summary>
	public Item Tile(int x, int y)
	{
		string line = ScreenLines().First(l => l.StartsWith("tiles "));
		string[] p = line.Replace(",", " ").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		float cx = float.Parse(p[7], CultureInfo.InvariantCulture), cy = float.Parse(p[8], CultureInfo.InvariantCulture);
		float dx = float.Parse(p[11].TrimStart('+'), CultureInfo.InvariantCulture), dy = float.Parse(p[14].TrimStart('-'), CultureInfo.InvariantCulture);
		Item i = new Item();
		i.X = cx + (x - 1) * dx - dx / 2;
		i.Y = cy - (y - 1) * dy - dy / 2;
		i.W = dx;
		i.H = dy;
		i.What = "tile";
		return i;
	}

	public void TapTile(int x, int y, int settleFrames = 5)
	{
		Item t = Tile(x, y);
		Tap(t.CX, t.CY, settleFrames);
	}

	/// <summary>From the main menu: a new campaign, its first briefing, the battlefield after the talk.</summary>
	public void StartFirstBattle()
	{
		Tap("New campaign", 10);
		Tap("Tutorial", 20);
		Tap("Proceed", 100);
		while (Shows("\"Skip\""))
			Tap("Skip", 30);
	}

	/// <summary>Runs frames until the screen shows the text; false if it still does not after maxFrames.</summary>
	public bool WaitFor(string what, int maxFrames = 300)
	{
		for (int waited = 0; !Shows(what); waited += 5) {
			if (waited >= maxFrames)
				return false;
			Wait(5);
		}
		return true;
	}

	/// <summary>From the main menu: a new campaign, a retreat from its first battle, on to the ally camp.</summary>
	public void ReachCamp()
	{
		StartFirstBattle();
		Tap("Retreat");
		Tap("Yes");
		Assert.True(WaitFor("\"Continue\""), "no mission result\n" + string.Join("\n", ScreenLines()));
		Tap("Continue");
		Assert.True(WaitFor("Victories: "), "no camp\n" + string.Join("\n", ScreenLines()));
	}

	public void Dispose()
	{
		try {
			Send("quit");
			process.StandardInput.Close();
			if (!process.WaitForExit(10000))
				process.Kill();
		}
		catch {}
		if (ownsData && Directory.Exists(DataDir))
			Directory.Delete(DataDir, true);
	}
}
