// The level's parts (generators, doors, wire, checkpoints, win, kill zone, effects), played on level 1 as the example builds it.
using System;
using System.IO;
using Xunit;

public class LevelTests
{
	// A deadly hit and the reload.
	internal static void die(Play p) { var m = me(p); m.apply_damage(m.gameObject, 100f); p.run("run 150"); }
	internal static void has(Play p, string s, params string[] c) => Assert.Contains(s, p.run(c));
	internal static dynamic me(Play p) => p.get("CharacterScript", "current");
	internal static Type type(Play p, string n) => ((object)me(p)).GetType().Assembly.GetType(n);
	internal static dynamic find(Play p, string n) => p.call("UnityEngine.GameObject", "Find", n);
	internal static dynamic v(Play p, float x, float y, float z) => Activator.CreateInstance(((object)p.get("GameSceneScript", "save_point")).GetType(), x, y, z);
	internal static void put(Play p, float x, float z) => me(p).transform.position = v(p, x, 0, z);
	internal static dynamic comp(Play p, string n, string t) { object g = find(p, n); Type o = g.GetType(); return o.GetMethod("GetComponent").MakeGenericMethod(type(p, t) ?? o.Assembly.GetType(t)).Invoke(g, null); }
	// Removes every enemy (killing them is PlayerTests').
	internal static void clear(Play p) { foreach (object e in (Array)p.call("UnityEngine.GameObject", "FindGameObjectsWithTag", "Enemy")) p.call("UnityEngine.Object", "Destroy", e); }

	[Fact] // Loop generator (no ammo, within 50, anew once dead), dynamic wave, waves advance.
	public void generators()
	{
		var p = Play.level();
		put(p, 0, 62); // 48 from the loop generator, 37 from the first
		has(p, "enemies=0 ", "run 200");
		has(p, "ammo=0 weapon=Gun wave=0 enemies=1 ", "mouse 400 100", "Fire1 1", "run 300", "Fire1 0", "run 200");
		has(p, "enemies=1 ", "run 200");
		clear(p); put(p, 0, 0);
		has(p, "wave=1 enemies=0 ", "run 200");
		put(p, 0, 62);
		has(p, "enemies=1 ", "run 200");
		comp(p, "LoopGenerator", "GeneratorScript").start_dynamic_wave(0);
		has(p, "enemies=2 ", "run 200");
	}

	[Fact] // Doors open (camera, sound, animation), lead to the saved checkpoint or the next level.
	public void doors()
	{
		var p = Play.level();
		p.zone();
		for (int i = 0; i < 4; i++) { p.run("run 185"); clear(p); } // waves 0 and 1
		has(p, "wave=2 enemies=0 text=\"\" sounds=finish", "run 2");
		Assert.Equal(26.2, find(p, "Main Camera").transform.position.z, 1);
		Assert.True(comp(p, "Panel", "UnityEngine.Animation").isPlaying);
		p.run("Vertical 1", "run 260", "Vertical 0", "run 30");
		Assert.InRange((float)me(p).transform.position.z, 100, 103);
		Assert.Contains("Checkpoint1", File.ReadAllText(p.prefs));
		comp(p, "Machine", "MachineScript").activate(); // as the wire does
		has(p, "finish", "run 2");
		put(p, 0, 131);
		p.get("UnityEngine.Host", "levels")[2] = (Action)(() => { }); // an empty next level
		has(p, "level=2", "Vertical 1", "run 40");
	}

	[Fact] // Grab, carry, let go the wire's end; plugged in, it starts the machine; its pad throws.
	public void wire_machine_pad()
	{
		var p = Play.level();
		put(p, 2, 107); // by the wire's end
		dynamic end = find(p, "WireEnd").transform;
		has(p, "take", "Fire1 1", "run 2", "Fire1 0", "Horizontal -1", "run 20", "Horizontal 0");
		Assert.True(end.position.x < 1);
		has(p, "leave", "Fire1 1", "run 2", "Fire1 0", "run 30");
		Assert.True(end.position.y < 2);
		p.run("Fire1 1", "run 2", "Fire1 0", "Vertical 1", "run 120", "Vertical 0");
		Assert.True(comp(p, "Machine", "MachineScript").is_activated);
		p.run("Horizontal 1", "run 50");
		Assert.True(me(p).transform.position.y > 1);
	}

	[Fact] // The checkpoint is saved and used on reload; reset_save forgets it.
	public void saves()
	{
		var p = Play.level();
		put(p, 0, 37); // before the first door
		p.run("Vertical 1", "run 30", "Vertical 0");
		die(p);
		Assert.Equal(103, me(p).transform.position.z, 1);
		p.call("GameSceneScript", "reset_save");
		die(p);
		Assert.Equal(0, me(p).transform.position.z, 1);
	}

	[Fact] // start_win plays the win music, then flashes green and calls back.
	public void win()
	{
		var p = Play.level();
		bool won = false;
		Action a = () => won = true;
		p.call("GameSceneScript", "start_win", Delegate.CreateDelegate(type(p, "WinCallback"), a.Target, a.Method));
		has(p, "sounds=win", "run 110");
		Assert.False(won);
		p.run("run 15");
		Assert.True(won);
		Assert.Equal(0.91, p.get("GameSceneScript", "script").fullscreen_quad.renderer.material.color.g, 2);
	}

	[Fact] // The kill zone kills the walkers that chase through it, then the player.
	public void kill_zone()
	{
		var p = Play.level();
		put(p, -18, 21); // beyond the zone (x -16 to -12)
		comp(p, "Generator", "GeneratorScript").start_dynamic_wave(0);
		has(p, "enemies=1 ", "run 420"); // the jumper, out at 6 s, left
		has(p, "hp=0 ", "Horizontal 1", "run 30");
	}

	[Fact] // Laser beam and display, earth, listener, flash and shake.
	public void effects()
	{
		var p = Play.level();
		dynamic m = me(p), e = find(p, "Earth").transform, c = find(p, "Main Camera").transform;
		p.call("GameSceneScript", "drop_laser", m.transform.position); // picked up at once
		p.run("run 5", "mouse 400 500", "Fire1 1", "run 1", "Fire1 0", "run 12");
		dynamic b = find(p, "LaserBeam").transform, a = b.GetChild(0).renderer.material.color.a;
		Assert.True(a > 0.5 && a < 0.7 && b.localScale.z > 20);
		Assert.Equal(0.4 * a, b.localScale.x, 3);
		Assert.Equal(0.75 + 0.25 * Math.Cos(5 * p.get("UnityEngine.Time", "time")), find(p, "LaserDisplay").renderer.material.color.a, 2);
		p.run("run 20");
		Assert.Null(find(p, "LaserBeam"));
		float s = e.localScale.x, r = e.rotation.w;
		p.run("Horizontal 1", "run 60", "Horizontal 0");
		Assert.Equal(s - 0.2, e.localScale.x, 2);
		Assert.True(e.rotation.w < r);
		Assert.Equal(1, find(p, "Listener").transform.forward.z, 3); // the player faces +x
		var d = c.position - m.transform.position;
		Func<double> shake = () => (c.position - m.transform.position - d).magnitude;
		m.apply_damage(m.gameObject, 10f);
		p.run("run 6");
		Assert.Equal(0.2 / 0.75 * p.get("GameSceneScript", "script").fullscreen_quad.renderer.material.color.a, shake(), 3);
		p.run("run 40");
		Assert.Equal(0, shake(), 3);
	}
}
