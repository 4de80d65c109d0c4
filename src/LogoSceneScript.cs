/*
 * Draws a full-screen black overlay that fades out over 0.5 seconds, stays clear for 1.2 seconds,
 * then fades back in over 0.5 seconds. Once the overlay is fully opaque, the next scene loads.
 */
using UnityEngine;

public class LogoSceneScript : MonoBehaviour {
	
	const float fade_time = 0.5f;
	const float fade_idle = 1.2f;

	Texture2D fade_texture;
	Color fade_color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	int fade_depth = -1000;
	float fade_start;
	float fade_alpha;
	GUIStyle background_style = new GUIStyle();
	
	void Awake() {
		fade_texture = new Texture2D(1, 1);
		background_style.normal.background = fade_texture;
		fade_start = Time.time;
	}
	
	void OnGUI() {
		float time = (Time.time-fade_start);
		if (time <= fade_time) {
			fade_alpha = 1-(time/fade_time);
		} else if (time <= fade_time+fade_idle) {
			fade_alpha = 0;		
		} else {
			// This keeps rising past 1, and Update uses that as its trigger, about 2.2 seconds
			// after Awake.
			fade_alpha = (time-fade_time-fade_idle)/fade_time;	
		}
		
		fade_color.a = Mathf.Clamp01(fade_alpha);
		fade_texture.SetPixel( 0, 0, fade_color );
		fade_texture.Apply();
		GUI.depth = fade_depth;
		GUI.Label(new Rect(-10, -10, Screen.width+10, Screen.height+10), 
			fade_texture, background_style); 
	}
	
	void Update() {
		if (fade_alpha > 1) {
			Application.LoadLevel(Application.loadedLevel+1);
		}
	}
}
