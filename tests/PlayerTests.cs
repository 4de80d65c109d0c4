/*
 * Drives level 1 through Play's text commands and checks the status lines they print. The helpers
 * start a play either fresh or from a save file naming a checkpoint, and poll in 2-frame steps
 * until a token appears. They then parse the last pos=, the last number after a key=, and how many
 * objects of a name the list command reports. The arm helper clears the first dialogue zone,
 * shoots both crates and collects the laser and then the rocket ammo. The aiming and pickup tests
 * reuse it. Every test builds its own Play, so no game state carries over between tests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Xunit.Assert;

public class PlayerTests
{
    // Level 1 with the intro cleared, or from a save at that checkpoint.
    internal static Play start(string save = null)
    {
        string f = null;
        // The save file holds "Save", a tab and the checkpoint name. Without a save, f stays null
        // and Play makes a fresh random prefs file.
        if (save != null) File.WriteAllText(f = Path.GetTempFileName(), "Save\t" + save);
        return Play.level(f);
    }
    // Runs up to 20 s until the output shows what; returns the output.
    static string until(Play p, string what, string s = "")
    {
        // 600 rounds of run 2 make the 20 s the comment gives. Output builds up on the seed s, so
        // a token already in the seed ends the loop at once, which lets calls nest.
        for (int i = 0; i < 600 && !s.Contains(what); i++) s += p.run("run 2");
        return s;
    }
    /// <summary>
    /// Reads the last "pos=(x, y, z)" in the output, so "pos=(1.00, 0.00, 3.50)" gives [1, 0, 3.5].
    /// Parsing uses the invariant culture so the '.' reads the same on any machine.
    /// </summary>
    static float[] pos(string s) => s[(s.LastIndexOf("pos=(") + 5)..].Split(')')[0].Split(", ")
        .Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
    /// <summary>
    /// RightToLeft takes the last match. Because _ is a word character, \b keeps "hp" from matching
    /// inside "hud_hp". \d+ makes an empty value such as "hud_hp= " fail to parse.
    /// </summary>
    static int num(string s, string key) => int.Parse(Regex.Match(s, @"\b" + key + @"=(\d+)", RegexOptions.RightToLeft).Groups[1].Value);
    static int count(Play p, string what) => Regex.Matches(p.run("list"), what).Count;
    static dynamic flash(Play p) => p.get("GameSceneScript", "script").fullscreen_quad.renderer.material.color;
    // Whether that animation shows.
    static bool shows(Play p, string gait) => Enumerable.Range(0, 4).Any(i => p.call("UnityEngine.GameObject", "Find", gait + i) != null);
    // Shoots both crates; clears the zone and the crates and picks up their drops.
    static string crates(Play p) => p.run("mouse 550 440", "Fire1 1", "run 40", "mouse 250 440", "run 40", "Fire1 0");
    /// <summary>
    /// After the crates it walks forward and right until the laser shows as the weapon, then left
    /// until the RPG does, so the laser comes first.
    /// </summary>
    static string arm(Play p) => p.zone() + crates(p) + p.run("Vertical 1", "run 42", "Vertical 0", "run 10", "Horizontal 1")
        + until(p, "=Laser") + p.run("Horizontal -1") + until(p, "=RPG");

    [Fact] // Intro dialogue
    public void intro_dialogue()
    {
        var p = new Play();
        string s = p.run("run 190", "Vertical 1", "Jump 1", "run 15", "run 33", "run 4");
        Matches("\"Hi.\" sounds=talk,talk,talk\\s.*\"Hi.\" sounds=\\s.*\"Hi. M\" sounds=talk\\s$", s);
        // During the intro the movement and jump input leave the player at the origin.
        All(pos(s), v => Equal(0, v, 2));
        Contains("\"Hi. My name is Tim.\" sounds=dialog_next", p.keys(1));
        Contains("\"I\"", p.keys(1));
        EndsWith("\"\" sounds=dialog_end", p.keys(6).TrimEnd());
        True(pos(p.run("Vertical 1", "run 30"))[2] > 1);
        // A start from a save shows no intro text.
        Contains("text=\"\"", start("Checkpoint1").run("run 60"));
    }

    [Fact] // Walking, running, jumping
    public void walk_run_jump()
    {
        var p = start();
        float[] a = pos(p.run("Horizontal 1", "Vertical 0.8", "run 30")), b = pos(p.run("run 30"));
        // The x and z gains match though Vertical is only 0.8, so the move does not follow the raw
        // input.
        Equal(b[0] - a[0], b[2] - a[2], 2);
        Equal(2.65, b[0] - a[0], 1);
        True(shows(p, "Running"));
        // Fire3 slows the move from about 2.65 to about 1.77 per 30 frames.
        a = pos(p.run("Fire3 1", "run 20"));
        string s = p.run("run 30");
        Equal(1.77, pos(s)[0] - a[0], 1);
        True(shows(p, "Walking") && Regex.IsMatch(s, "step1.*step2"));
        s = p.run("Horizontal 0", "Vertical 0", "run 30", "Jump 1", "run 10");
        True(pos(s)[1] > 0.5 && shows(p, "Jumping") && s.Contains("jump"));
        s = p.run("Jump 0", "run 60");
        // Back on the ground after the jump, with no land sound.
        True(Math.Abs(pos(s)[1]) < 0.01 && !s.Contains("land"));
    }

    [Fact] // Aiming and firing
    public void aim_and_fire()
    {
        var p = start();
        dynamic c = p.get("CharacterScript", "current"), cursor = p.get("GameSceneScript", "script").cursor;
        string s = p.run("mouse 550 328.8", "Fire1 1", "run 60");
        Equal(1002.5, cursor.transform.position.x, 1);
        True(cursor.transform.localScale.x > 1.05 && c.transform.forward.x > 0.95);
        InRange(num(s, "ammo"), 22, 25);
        arm(p);
        Contains("ammo=10 weapon=Laser", p.run("Horizontal 0", "RightVertical 1", "Fire1 1") + until(p, "=Laser"));
        True(c.transform.forward.z > 0.95 && c.hud_laser.activeSelf && !cursor.activeSelf);
    }

    [Fact] // Ammo pickups
    public void pickups()
    {
        var p = start();
        Matches("(?s)=10 weapon=Laser.*powerup.*=5 weapon=RPG", arm(p) + p.run("run 3"));
        True(flash(p).b == 1 && flash(p).a > 0.6 && p.get("UnityEngine.Camera", "main").orthographicSize < 8);
    }

    [Fact] // Damage, death, reload
    public void damage_and_death()
    {
        var p = start("Checkpoint1");
        // Fires until ammo runs out, then waits on for a hit, keeping all the output for the
        // checks below.
        string s = until(p, "player_hit", until(p, "ammo=0 ", p.run("Fire1 1")));
        dynamic d = p.get("UnityEngine.Camera", "main").transform.position - p.get("CharacterScript", "current").transform.position;
        int hp = num(s, "hp");
        True(hp < 100 && num(s, "hud_hp") > hp && flash(p).r == 0.85f);
        // The summed difference from the camera offset (0, 11.57, -13.79) must exceed 0.05 while
        // hit.
        True(Math.Abs(d.x) + Math.Abs(d.y - 11.57) + Math.Abs(d.z + 13.79) > 0.05);
        float[] a = pos(s), b = pos(s = p.run("run 20"));
        True(Math.Abs(b[0] - a[0]) + Math.Abs(b[2] - a[2]) > 1);
        // Twenty frames later the shown hp still sits above the real hp but below 100.
        InRange(num(s, "hud_hp"), hp + 1, 99);
        // At death the hud_hp value prints empty.
        Contains("hp=0 hud_hp= ", p.run("Vertical 1", "run 160", "Vertical 0", "Horizontal -1") + until(p, "player_die"));
        True(count(p, "Particle") > 20);
        Contains(" hp=0 ", p.run("Horizontal 0", "run 110"));
        // The reload puts the player at z 103 with full hp.
        Matches(" 103.00\\) hp=100 .*spawn", s = p.run("run 15"));
        True(Math.Abs(pos(s)[0]) < 0.01 && flash(p).b == 1);
    }

    [Fact] // Enemies
    public void enemies()
    {
        var p = start();
        until(p, "enemy_destroy", p.zone() + p.run("RightVertical 1", "Fire1 1"));
        True(count(p, "Particle") >= 12);
        string s = until(p, "player_hit", until(p, "enemies=0") + p.run("Fire1 0"));
        // One jump sound per jump: never two in a row.
        True(s.Contains("enemy_jump") && !s.Contains("enemy_jump,enemy_jump") && num(s, "hp") < 100);
        until(p, "wave=1", p.run("Fire1 1"));
        s = until(p, "enemy_shoot", p.run("Fire1 0", "Horizontal -1", "run 110", "Horizontal 0"));
        True(s.Contains("enemy_charge") && s.Contains("enemy_shoot") && count(p, "Drop U") > 0);
    }

    [Fact] // Crates
    public void crates_break()
    {
        var p = start();
        string s = p.run("Vertical 1", "run 45", "Vertical 0", "mouse 550 528", "Fire1 1", "run 60", "Fire1 0");
        // Before the zone is cleared the shots don't hurt the crates, and both stay.
        True(s.Contains("shoot") && !s.Contains("crate") && count(p, "Crate ") == 2);
        Matches("(?s)crate_hit.*crate_destroy.*crate_hit.*crate_destroy", p.zone() + crates(p));
        s = p.run("list");
        True(!s.Contains("Crate ") && s.Contains("HiddenRocketDrop ") && s.Contains("LaserDrop "));
    }

    [Fact] // Dialogue zones
    public void dialogue_zone()
    {
        var p = start();
        DoesNotContain("dialog", p.run("Vertical 1", "run 40"));
        True(pos(until(p, "dialog_enter"))[2] > 8);
        Matches("(?s)Crates\\..*Shoot the crates.*dialog_end", p.keys(4));
        string s = p.run("Vertical -1", "run 40", "Vertical 1", "run 60");
        True(pos(s)[2] > 10 && !s.Contains("dialog"));
        until(p = start(), "dialog_enter", p.run("Vertical 1"));
        // Reloading the level during a dialogue must not leave the player stuck.
        p.call("UnityEngine.Application", "LoadLevel", 1); // loaded anew mid-dialogue, the player moves
        True(pos(p.run("run 30"))[2] > 1);
    }
}
