/*
 * Scene controller kept mostly in static state. Start stores the instance in script so the static
 * helpers can reach its inspector fields. Start also places the player at a saved checkpoint or an
 * editor start point and records each camera's orthographic size. The static helpers cover colour
 * flashes, collision layers, particle bursts and pickup drops, and they dereference script, so
 * they rely on Start having run. Update drives a mouse cursor, a zoom curve, wave counting over
 * objects tagged "Enemy", the fading fullscreen quad and camera shake. A save is one PlayerPrefs
 * string naming a checkpoint object; set_save writes it, and load_save turns it back into a
 * position by finding that object.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSceneScript : MonoBehaviour {
	/// <summary>
	/// The default alpha for the three-argument set_color; shake strength is also measured against
	/// it.
	/// </summary>
	public const float quad_alpha = 0.75f;
	public static List<GameObject> permanence_particles = new List<GameObject>();
	public GameObject permanence_particle;
	
	public GameObject particle;
	
	public static GameSceneScript script;
	public AudioClip boss_music;
	public AudioClip finish_sound;
	public AudioClip powerup_sound;
	public AudioClip particle_sound;
	public AudioClip explode_sound;
	public AudioClip boss_appear_sound;
	public AudioClip win_sound;
	
	public GameObject laser_drop;
	public GameObject gun_drop;
	
	public GameObject fullscreen_quad;
	
	public LayerMask col_layers;
	public Material flash_material;
	public Mesh cube_mesh;
	public Shader transparent_shader;
	public Shader unlit_shader;
	
	public static Vector3 save_point;
	public static Quaternion save_rotation;
	
	public Transform start_point;
	public bool use_start_point = false;
	
	public Camera hud_camera;
	public GameObject cursor;
	private static Vector3 cursor_start_scale;
	
	public AnimationCurve zoom_curve = 
		new AnimationCurve(new Keyframe(0, 0));
	
	private static float zoom_start;
	/// <summary>
	/// Indexed in Camera.allCameras order; Update relies on the same order and count.
	/// </summary>
	private static float[] zoom_values;
	
	private static GameObject player;
	
	private static bool in_wave = false;
	public static int current_wave = 0;
	
	public static bool has_loaded_save = false;
	
	public static bool use_gamepad = false;
	
	private static bool shake = false;
	
	// Use this for initialization
	void Start () {
	
		player = GameObject.FindWithTag("Player");
		if (!save_initialized && 
			(!(Application.isEditor && use_start_point))) {
			load_save();
		}
		
		zoom_values = new float[Camera.allCameras.Length];
		int i = 0;
		foreach (Camera cam in Camera.allCameras) {
			zoom_values[i] = cam.orthographicSize;
			i++;
		}
		cursor_start_scale = cursor.transform.localScale;
	
		current_wave = 0;
		in_wave = false;
		// Static fields survive scene loads in Unity, so the wave state is reset here.
		GeneratorScript.in_generate = 0;
		
		script = this;
		Screen.showCursor = false;
		
		bool used_point = false;
		
		Vector3 start_point_pos = Vector3.zero;
		Quaternion start_point_rot = Quaternion.identity;
		// A loaded save takes precedence over the editor start point.
		if (has_loaded_save) {
			start_point_pos = save_point;
			start_point_rot = save_rotation;
			used_point = true;
		} else if (Application.isEditor && this.start_point != null && use_start_point) {
			start_point_pos = this.start_point.position;
			start_point_rot = this.start_point.rotation;
			used_point = true;
		}
		
		if (used_point) {
			// The player lands 3 units ahead of the point; a point at the origin facing +z gives
			// (0,0,3).
			start_point_pos += start_point_rot*Vector3.forward*3.0f;
			player.transform.position = start_point_pos;
			player.transform.rotation = start_point_rot;
		}
	}
	
	public static void set_shake() {
		shake = true;
	}
	
	public static void set_color(float r, float g, float b) {
		set_color(r, g , b, quad_alpha);	
	}
	
	public static void set_color(float r, float g, float b, float a) {
		set_color(new Color(r, g, b, a));
	}
	
	public static void set_color(Color col) {
		script.fullscreen_quad.renderer.material.color = col;
	}
	
	public static bool has_start_point() {
		// In the editor with the start-point flag on, only the start point's presence matters;
		// otherwise a stored save does.
		if (Application.isEditor && script.use_start_point) {
			return script.start_point != null;
		}
		return has_save();
	}
	
	public static void use_cursor() {
		// Calls compound (1.8, then 3.24), and Update eases the size back to 1 over roughly 0.08
		// seconds.
		cursor_size *= 1.8f;
	}
	
	private static float cursor_size = 1.0f;
	private static float cursor_size_vel = 0.0f;
	
	private static bool has_zoom = false;
	
	public static void make_zoom() {
		zoom_start = Time.time;
		has_zoom = true;
	}
	
	public static LayerMask get_col_layers() {
		return script.col_layers;
	}
	
	
	private static bool save_initialized = false;
	
	public static void start_win(WinCallback callback) {
		win_callback = callback;
		MusicScript.play_win();
	}
	
	private static WinCallback win_callback;
	
	public static void on_win() {
		set_color(0.55f, 0.91f, 0.4f, 0.6f);
		// Runs the callback stored by start_win.
		win_callback();
	}
	
	
	// Update is called once per frame
	void Update () {
		if (!use_gamepad) {
			Vector3 mouse_pt = hud_camera.ScreenToWorldPoint(Input.mousePosition);
			// The cursor's x and y follow the mouse while its local depth stays unchanged.
			float z = cursor.transform.localPosition.z;
			cursor.transform.position = mouse_pt;
			Vector3 cursor_pos = cursor.transform.localPosition;
			cursor_pos.z = z;
			cursor.transform.localPosition = cursor_pos;
			
			cursor_size = Mathf.SmoothDamp(cursor_size, 1.0f, ref cursor_size_vel, 0.08f);
			cursor.transform.localScale = cursor_start_scale*cursor_size;
		}
		if (has_zoom) {
			
			float curve_v = zoom_curve.Evaluate(Time.time-zoom_start);
			int i = 0;
			foreach (Camera cam in Camera.allCameras) {
				cam.orthographicSize = curve_v*zoom_values[i];
				i++;
			}
			
		}
		cursor.SetActive(!use_gamepad);
		
		GameObject[] objects = 
			GameObject.FindGameObjectsWithTag("Enemy");
		bool satisfied = objects.Length == 0;
		// A wave ends only once no enemies remain and no generator coroutine is running;
		// current_wave then goes from 0 to 1, for example, and generators start the wave with that
		// number.
		if (in_wave && satisfied && GeneratorScript.in_generate <= 0) {
			in_wave = false;
			current_wave++;
		}
		if (!in_wave && !satisfied) {
			in_wave = true;
		}
		
		// While a dialog is active, the fade and shake freeze; the cursor and wave tracking above
		// still run.
		if (DialogScript.is_active()) return;
		
		Color c = fullscreen_quad.renderer.material.color;
		// Alpha falls by 1 per second, so a flash at 0.75 clears in 0.75 seconds, which also ends
		// the shake.
		c.a = Mathf.Max(0.0f, c.a - Time.deltaTime);
		if (c.a <= 0) {
			shake = false;
		}
		fullscreen_quad.renderer.material.color = c;
		
		Vector3 shake_vector = Vector3.zero;
		if (shake) {
			shake_vector = vecrand();
			// The offset shrinks with the fade, reaching up to 0.2 units at full flash alpha.
			shake_vector *= c.a/quad_alpha;
			shake_vector *= 0.2f;
		}
		Camera.main.GetComponent<CameraScript>().set_shake(shake_vector);
	}
	
	private static List<string> debug_lines = new List<string>();
	public static bool has_save() {
		return PlayerPrefs.HasKey("Save");
	}
	
	public static void reset_save() {
		if (!has_save()) return;
		has_loaded_save = false;
		PlayerPrefs.DeleteKey("Save");	
	}
	
	public static void load_save() {
		if (!has_save()) return;
		string key = PlayerPrefs.GetString("Save");
		// The save holds a checkpoint object's name; the checkpoint is found by that name in the
		// scene. A name this scene doesn't hold (another level's checkpoint) drops the save.
		GameObject save_object = GameObject.Find(key);
		if (save_object == null) { reset_save(); return; }
		set_save(save_object.transform);
	}
	
	public static void reset_enemies() {
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (GameObject e in enemies) {
			// Inactive enemies are left in place.
			if (!e.activeInHierarchy) continue;
			Destroy(e);
		}
	}
	
	public static void set_next(Transform t) {
		reset_enemies();
		set_save(t);
		// Unlike Start, this places the player exactly on the point, with no 3-unit offset.
		player.transform.position = t.position;
		CameraScript.reset();
		current_wave = 0;
	}
	
	public static void set_save(Transform t) {
		has_loaded_save = true;
		save_point = t.position;
		save_rotation = t.rotation;
		// Only the object's name is stored; load_save finds the position again from it.
		PlayerPrefs.SetString("Save", t.gameObject.name);
		PlayerPrefs.Save();
	}
	
	void OnDestroy() {
		Screen.showCursor = true;
	}
	/// <summary>
	/// Returns a random unit vector: y is uniform in [-1,1] and the xz ring radius is sqrt(1-y*y),
	/// which spreads points evenly over the sphere.
	/// </summary>
	public static Vector3 vecrand() {
		float x = Random.Range(-1.0f, 1.0f);
		float angle = Random.Range(0.0f, 2.0f*Mathf.PI);
		float x1 = Mathf.Cos(angle);
		float y1 = Mathf.Sin(angle);
		float mod = Mathf.Sqrt(1.0f-x*x);
		x1 *= mod;y1*= mod;
		return new Vector3(x1, x, y1);
	}
	
	/// <summary>
	/// Snaps the xz direction to multiples of amount degrees, measured from +x, and keeps its
	/// length and y. Example: (1,0,2) with 90 gives an angle of 63.4, which rounds to 90, giving
	/// about (0,0,2.24).
	/// </summary>
	public static Vector3 round_direction(Vector3 move, float amount) {
		var dir = new Vector2(move.z, move.x);
		var magnitude = dir.magnitude;
		var new_angle = Mathf.Atan2(move.z, move.x)*Mathf.Rad2Deg;
		new_angle = Mathf.Round(new_angle / amount)*amount;
		new_angle *= Mathf.Deg2Rad;
		
		return new Vector3(Mathf.Cos(new_angle)*magnitude, move.y, Mathf.Sin(new_angle)*magnitude);
	}
	public static void create_particles(Vector3 pos, int count, Material[] materials,
		float vel = 0, float size = 1) {
		for (int i = 0; i< count; i++) {
			// One offset is used for all axes, so the jitter lies along the diagonal.
			float extra = Random.Range(-0.01f, 0.01f);
			Vector3 start = pos+new Vector3(extra, extra, extra);
			GameObject new_par = (GameObject)Instantiate(script.particle, start,
				Quaternion.identity);
			new_par.transform.localScale *= Random.Range(0.3f, 2.0f)*size;
			new_par.rigidbody.velocity = vecrand()*vel*1.5f;
			
			if (materials.Length > 1) {
				int index = Random.Range(0, materials.Length);
				new_par.renderer.material = materials[index];
			} else {
				// With a single material, every particle uses it.
				new_par.renderer.material = materials[0];	
			}
		}
	}
	
	public static void print(int index, string v) {
	}
	public static void explode(GameObject obj, VoxelData data, float vel,
		float block_size = 2.0f, bool permanence = false) {
		// Particles match one block of the object at its world scale.
		Vector3 scale = obj.transform.lossyScale*block_size;
		GameObject particle;
		if (permanence) {
			particle = script.permanence_particle;
		} else {
			particle = script.particle;	
		}
		// Coordinates are truncated, so a block_size of 1.5 samples voxels 0, 1, 3 and 4.
		for (float x = 0; x < data.x_size; x+=block_size) {
		for (float y = 0; y < data.y_size; y+=block_size) {
		for (float z = 0; z < data.z_size; z+=block_size) {
			int xs = (int)x; int ys = (int)y; int zs = (int)z;
			Material m = data.get(xs, ys, zs);
			if (m == null) continue;
			// Interior voxels produce no particle.
			if (!data.is_surface(xs, ys, zs)) continue;
			Vector3 trans = Vector3.zero;
			trans.x = x+data.x_offset;
			trans.y = y+data.y_offset;
			trans.z = z+data.z_offset;
			
			// Voxel offsets are local to obj and are turned into world positions here.
			trans = obj.transform.TransformPoint(trans);
			GameObject obj_particle = 
				(GameObject)Instantiate(particle, trans, 
				Quaternion.identity);
			if (permanence) {
				permanence_particles.Add(obj_particle);
			}
			
			float random_scale = Random.Range(0.7f, 1.3f);
			
			obj_particle.transform.localScale = scale*random_scale;
			obj_particle.rigidbody.velocity = vecrand()*vel*1.5f;
			obj_particle.renderer.material = m;
		}
		}}
	}
	
	public static void drop_laser(Vector3 pos){
		Instantiate(script.laser_drop, pos, Quaternion.identity);
	}
	
	public static void drop_gun(Vector3 pos){
		Instantiate(script.gun_drop, pos, Quaternion.identity);
	}
}
