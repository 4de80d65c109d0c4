using UnityEngine;

public class MusicScript : MonoBehaviour {
	private static MusicScript script;
	private bool in_win;
	
	void Awake () {
		script = this;
	}
	
	/// <summary>
	/// Plays the win sound once; GameSceneScript.on_win follows when it ends.
	/// </summary>
	public static void play_win() {
		AudioSource source = script.audio;
		source.clip = GameSceneScript.script.win_sound;
		source.loop = false;
		source.Play();
		script.in_win = true;
	}
	
	void Update () {
		if (!in_win || audio.isPlaying) return;
		in_win = false;
		GameSceneScript.on_win();
	}
}
