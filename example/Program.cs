// The host's part of the game, as Unity would do it: registers the levels, starts level 0, reads
// input commands from stdin and runs frames (see README.md for the commands).
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Reads one command per line until input ends, then saves PlayerPrefs.
    /// </summary>
    public static void Main()
    {
        // Set before start, since PlayerPrefs reads its file once, on first use.
        Host.prefs_file = "prefs.txt";
        start();
        string line;
        while ((line = Console.ReadLine()) != null) command(line, Console.Out);
        PlayerPrefs.Save(); // as Unity does on quit
    }

    public static void start()
    {
        // Level numbers are the keys: 0 is the logo scene and 1 the first level, and load_level(0)
        // builds the logo at once.
        Host.levels[0] = Levels.logo;
        Host.levels[1] = Levels.level1;
        Host.load_level(0);
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    static float num(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
    static string show(Vector3 v) => FormattableString.Invariant($"({v.x:F2}, {v.y:F2}, {v.z:F2})");

    public static void command(string line, TextWriter output)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (words[0] == "run")
        {
            // Runs N frames, then prints one status line; clearing played afterwards means each
            // line lists only the sounds since the last report.
            for (int n = int.Parse(words[1]); n > 0; n--) Host.run_frame();
            GameObject player = GameObject.FindWithTag("Player");
            // The logo level has no player, so the player fields are left out there.
            CharacterScript c = player ? player.GetComponent<CharacterScript>() : null;
            string text = DialogScript.current ? DialogScript.current.text_mesh.text.Replace('\n', ' ') : "";
            output.WriteLine(FormattableString.Invariant($"t={Time.time:F2} level={Application.loadedLevel}") +
                (c ? FormattableString.Invariant($" pos={show(player.transform.position)} hp={c.hp:F0} hud_hp={c.hp_label.text} ammo={c.ammo_label.text} weapon={c.active_weapon}") : "") +
                $" wave={GameSceneScript.current_wave} enemies={GameObject.FindGameObjectsWithTag("Enemy").Length} text=\"{text}\" sounds={string.Join(",", Host.played)}");
            Host.played.Clear();
        }
        else if (words[0] == "list")
        {
            // Lists only active root objects, each with its name, tag and world position.
            foreach (GameObject g in Host.roots()) output.WriteLine($"{g.name} {g.tag} {show(g.transform.position)}");
        }
        else if (words[0] == "mouse") Host.set_mouse(num(words[1]), num(words[2]));
        else if (words[0] == "key") Host.press_key();
        else Host.set_axis(words[0], num(words[1]));
    }
}
