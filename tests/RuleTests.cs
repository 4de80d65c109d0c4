// Rules the play rests on, on paths that PlayerTests and LevelTests don't take.
using System;
using Xunit;
using static LevelTests;

public class RuleTests
{
	[Fact] // Dialogue, shown from a save start (no dialogue yet): after show_text's delay and 1 s, 0.08 s a letter, 0.3 after ',', 0.6 after '.'; wraps at 16 (15 on the first line).
	public void dialogue_pace_and_wrap()
	{
		var p = PlayerTests.start("Checkpoint1");
		p.call("DialogScript", "show_text", 0.5f, new[] { "Tim", "Hi, you. aaaaaaa bb" });
		has(p, "text=\"Hi,\"", "run 108");
		has(p, "text=\"Hi, you.\"", "run 51");
		p.run("key", "run 1");
		Assert.Equal("Hi, you.\naaaaaaa bb", p.get("DialogScript", "current").text_mesh.text);
	}

	[Fact] // Direction rounding: the xz angle snaps to the step in any quadrant, length and y kept.
	public void round_direction()
	{
		var p = new Play();
		foreach (var (x, z, step, rx, rz) in new[] { (1f, 4f, 45f, 0.0, 4.12311), (1f, -3f, 45f, 0.0, -3.16228), (-2f, -0.5f, 90f, -2.06155, 0.0) })
		{
			dynamic r = p.call("GameSceneScript", "round_direction", v(p, x, 7, z), step);
			Assert.Equal(rx, r.x, 3); Assert.Equal(7, r.y); Assert.Equal(rz, r.z, 3);
		}
	}

	[Fact] // Tangent aim: with the muzzle 0.3 to the side, the shot line passes through the cursor.
	public void shot_line_through_cursor()
	{
		var p = Play.level();
		p.run("mouse 550 473", "Fire1 1", "run 20", "Fire1 0"); // the cursor at (4, 1, 5.985)
		dynamic b = null;
		foreach (dynamic g in (Array)p.call("UnityEngine.Host", "roots")) if (g.name == "Bullet") b = g; // the newest
		dynamic q = b.transform.position, u = b.rigidbody.velocity;
		Assert.InRange((double)Math.Abs((4 - q.x) * u.z - (5.985 - q.z) * u.x) / u.magnitude, 0, 0.05);
	}

	[Fact] // Weapons: a lower weapon's pickup only adds ammo; an empty one gives way to the best with ammo.
	public void weapon_pickup_and_fallback()
	{
		var p = Play.level();
		p.zone();
		p.run("mouse 250 449", "Fire1 1", "run 30", "Fire1 0", "run 30"); // breaks the rocket crate
		has(p, "ammo=5 weapon=RPG", "Horizontal -1", "Vertical 1", "run 50", "Horizontal 0", "Vertical 0", "run 5");
		p.call("GameSceneScript", "drop_laser", me(p).transform.position); // as an enemy drops it
		has(p, "ammo=5 weapon=RPG", "run 5");
		has(p, "ammo=10 weapon=Laser", "mouse 400 100", "Fire1 1", "run 180", "Fire1 0", "run 5");
	}

	[Fact] // Waves: no wave counts while a generator is still spawning; after a death mid-wave, waves count again.
	public void wave_waits_for_spawning()
	{
		var p = Play.level();
		p.zone();
		p.run("run 190"); clear(p); // walkers out, the jumper 3 s away
		has(p, "wave=0 ", "run 3");
		die(p);
		p.zone();
		for (int i = 0; i < 2; i++) { p.run("run 185"); clear(p); }
		has(p, "wave=1 ", "run 3");
	}

	[Fact] // Waves: a dynamic wave still spawning holds the wave too.
	public void dynamic_wave_holds_wave()
	{
		var p = Play.level();
		comp(p, "Generator", "GeneratorScript").start_dynamic_wave(0);
		p.run("run 190"); clear(p); // walkers out, the jumper 3 s away
		has(p, "wave=0 ", "run 3");
	}

	[Fact] // Save: a game started with a save skips the intro and starts 3 units in front of the checkpoint.
	public void start_from_save()
	{
		var p = Play.level();
		put(p, 0, 37);
		p.run("Vertical 1", "run 30"); // through the first door
		p = new Play(p.prefs);
		has(p, "text=\"\"", "run 250");
		Assert.Equal(103, me(p).transform.position.z, 1);
		p = PlayerTests.start("Checkpoint9"); // another level's checkpoint
		Assert.Equal(0, me(p).transform.position.z, 1);
		Assert.True(p.get("GameSceneScript", "script").cursor.transform.localScale.x > 0.5); // the scene started
	}
}
