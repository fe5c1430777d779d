using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests
{
	static string play(string prefs, params object[] steps)
	{
		StringWriter output = new StringWriter();
		var sw = System.Diagnostics.Stopwatch.StartNew();
		Assert.True(HostProgram.Run(new Script(steps), output, prefs) == 0, output.ToString());
		File.AppendAllText("/tmp/r2/times.txt", sw.ElapsedMilliseconds + " " + steps.Length + " " + steps.Last() + "\n");
		return output.ToString();
	}

	// A script whose in-process steps run between commands: an Action runs once, a Func<bool> waits a frame at a time until it holds
	class Script : TextReader
	{
		readonly Queue<object> steps;
		int waited;
		public Script(object[] steps) { this.steps = new Queue<object>(steps.SelectMany(s => s as object[] ?? new[] { s })); }
		public override string ReadLine()
		{
			while (steps.Count > 0 && !(steps.Peek() is string)) {
				if (steps.Peek() is Func<bool> until && !until() && waited++ < 1800) return "frames 1";
				waited = 0;
				if (steps.Dequeue() is Action action) action();
			}
			return steps.Count > 0 ? (string)steps.Dequeue() : null;
		}
	}

	// The player steers by eye: the track end has reached the cell before the one at x (or z)
	static Func<bool> nearX(float x) { return () => Game.GetInstance().currentDirection != Game.e_direction.Up && Mathf.Abs(Game.GetInstance().trackList.GetBufferPos().x - x) <= 2.5f; }
	static Func<bool> nearZ(float z) { return () => Game.GetInstance().currentDirection == Game.e_direction.Up && Game.GetInstance().trackList.GetBufferPos().z >= z - 2.5f; }

	static readonly Func<bool> crashed = () => Game.GetInstance().gameState != Game.e_gameState.Playing;

	// A run from launch: it picks up 4 passengers and a coin, drops the passengers at a station, passes two tunnels and a
	// maze and crashes at 105
	static readonly object[] toCoin = { "seconds 10", "swipe up", nearZ(15), "swipe left", nearX(-6), "swipe up", nearZ(41), "swipe left", nearX(-10), "swipe up",
		until(() => CLsaveData.GetInstance().money > 0) };
	static readonly object[] toStation = { nearZ(81), "swipe right", nearX(0), "swipe up", nearZ(89), "swipe left", nearX(-4), "swipe up",
		until(() => CLsaveData.GetInstance().money > 1) };
	static readonly object[] toCrash = { nearZ(97), "swipe right", nearX(0), "swipe up", nearZ(105), "swipe right", nearX(2), "swipe up",
		nearZ(159), "swipe left", nearX(0), "swipe up", nearZ(167), "swipe left", nearX(-2), "swipe up", until(() => Game.GetInstance().gameState != Game.e_gameState.Playing) };
	static readonly object[] run = { toCoin, toStation, toCrash };

	static Func<bool> until(Func<bool> condition) { return condition; }

	static Action map(TextWriter w, int top) { return () => {
		Game g = Game.GetInstance();
		w.WriteLine("## " + g.gameState + " front " + g.train.GetFrontPos() + " buffer " + g.trackList.GetBufferPos() + " dist " + g.distanceTravelledThisGame + " pass " + g.train.GetNumPassengers() + " money " + CLsaveData.GetInstance().money);
		if (top == 0) return;
		for (int z = top; z >= top - 100 && z >= -1; z -= 2) {
			string row = z.ToString().PadLeft(4) + " ";
			for (int x = -12; x <= 12; x += 2) {
				char ch = g.groundList.CanMoveFromGroundPosToGroundPos(x, z, x, z) ? (g.groundList.CanMoveFromGroundPosToGroundPos(x, z - 2, x, z) ? '.' : '-') : '#';
				foreach (var cg in UnityEngine.Object.FindObjectsOfType<CharacterGroup>()) if (Mathf.RoundToInt(cg.transform.position.x) == x && Mathf.RoundToInt(cg.transform.position.z) == z) ch = 'G';
				foreach (var d in UnityEngine.Object.FindObjectsOfType<CharacterDropoff>()) if (Mathf.RoundToInt(d.transform.position.x) == x && Mathf.RoundToInt(d.transform.position.z) == z) ch = 'S';
				row += ch;
			}
			w.WriteLine(row);
		}
	}; }

	[Fact]
	public void HudFollowsTheRun()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => sd.RecordTutorialSkipped());
		string output = "";

		play(prefs, "seconds 10", "swipe up", Enumerable.Repeat("frames 1", 1800).ToArray());
		play(prefs, "seconds 10", "swipe up", until(() => false));
		play(prefs, "seconds 10", "swipe up", nearZ(1000));
		play(prefs, "seconds 10", "swipe up", "seconds 60");
		File.WriteAllText("/tmp/r2/t1.txt", output);
	}

	[Fact]
	public void Explore()
	{
		string prefs = HostRun.NewPrefs();
		HostRun.Prepare(prefs, sd => { sd.RecordTutorialSkipped(); sd.AddMoney(500, true, false); });
		StringWriter w = new StringWriter();
		List<object> steps = new List<object>();
		foreach (string line in File.ReadAllText("/tmp/r2/script.txt").Split('\n')) {
			string[] a = line.Split(' ');
			if (a[0] == "MAP") steps.Add(map(w, int.Parse(a[1])));
			else if (a[0] == "X") steps.Add(nearX(float.Parse(a[1])));
			else if (a[0] == "Z") steps.Add(nearZ(float.Parse(a[1])));
			else if (a[0] == "RUN") steps.Add(run);
			else steps.Add(line);
		}
		string o = play(prefs, steps.ToArray());
		File.WriteAllText("/tmp/r2/out.txt", o + w.ToString());
	}
}
