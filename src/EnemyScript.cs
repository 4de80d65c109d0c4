/*
 * Drives one enemy toward the current player character. FixedUpdate decides each physics step
 * whether to charge, walk or stand. It steers with capped velocity-change forces and applies the
 * enemy's own gravity. Update advances a shooter's timer, which drives a rising charge sound and
 * fires bullets. should_move is written in FixedUpdate and read in Update, so a shooter's timer
 * only advances while it is charging or while the last physics step let it move. Touching the
 * player deals damage. apply_damage subtracts health and, at zero, breaks the animated model into
 * particles and may drop a pickup.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour {
	
	public float move_speed = 5.0f;
	public float health = 1;
	public AudioClip hit_sound;
	public AudioClip destroy_sound;
	public AudioClip jump_sound;
	public AudioClip walk_sound;
	public AudioClip charge_sound;
	public bool is_jumper;
	public bool is_laser;
	public bool is_shooter;
	public bool is_flyer;
	public bool is_walker = true;
	/// <summary>
	/// Infinity makes the enemy face its target at once; a finite value caps turning at that many
	/// degrees per second through RotateTowards.
	/// </summary>
	public float turn_speed = Mathf.Infinity;
	public float block_size = 1;
	public bool is_dynamic_laser;
	public bool use_los = true;
	/// <summary>
	/// Stored as a positive magnitude; FixedUpdate pushes down with gravity*mass, so about 9.81 per
	/// unit mass under default project gravity.
	/// </summary>
	public float gravity = -Physics.gravity.y;
	private Vector3 move;
	/// <summary>
	/// Caps the change in x and z velocity per physics step, per axis.
	/// </summary>
	public const float max_vel_change = 1;
	/// <summary>
	/// Seconds a jumper may stay airborne before it destroys itself.
	/// </summary>
	private const float max_fall_time = 5;
	[System.NonSerialized]
	public AnimateScript anim;
	public float laser_drop_chance = 0.0f;
	public float gun_drop_chance = 0.0f;
	private float fall_time;
	public GameObject bullet;
	public float charge_time;
	private float shoot_time;
	public float shoot_interval = 0.7f;
	private Transform shoot_point;
	
	// Use this for initialization
	public virtual void Start () {
		anim = GetComponent<AnimateScript>();
		anim.set("Stopped");
		
		if (is_shooter) {
			shoot_point = transform.Find("ShootPoint");
			// A random negative start staggers shooters; with an interval of 0.7, the first shot
			// comes after 0.7 to 1.4 seconds of counting.
			shoot_time = -Random.Range(0.0f, shoot_interval);
		}
	}
	
	private bool is_grounded() {
		// Rising faster than 1 unit per second counts as airborne, so a jumper that has just
		// launched is not launched again.
		if (rigidbody.velocity.y > 1.0f) return false;
			
		Vector3 start = collider.transform.position;
		// The ray starts 0.1 above the origin and is 0.2 long, so ground up to 0.1 below the
		// origin counts.
		start.y += 0.1f;
		return Physics.Raycast(start, Vector3.down, 0.2f, GameSceneScript.get_col_layers());
	}
	
	private void make_laser(GameObject player) {
		CharacterScript char_script = player.GetComponent<CharacterScript>();
		if (char_script.hp <= 0.0f) return;
		apply_player_damage(player, 100.0f);
	}
	
	private bool test_los(GameObject player, bool use_col) {
		Vector3 start = player.transform.position;
		Vector3 end;
		if (use_col) {
			end = collider.bounds.center;
		} else {
			end = transform.position;
			end.y += 3.0f;
		}
		
		RaycastHit hit = new RaycastHit();
		// Visible only when the first collider on the segment is the player's own; a cast that
		// hits nothing also counts as blocked.
		if (!Physics.Linecast(end, start, out hit) ||
		    hit.collider != player.collider) {
			return false;
		}
		return true;
	}
	
	private bool test_sphere_los(GameObject player, bool use_col) {
		Vector3 start = player.transform.position;
		Vector3 end;
		if (use_col) {
			end = collider.bounds.center;
		} else {
			end = transform.position;
			end.y += 2.0f;
			// Both ends are raised by the same 2 units, so the cast direction matches the one
			// between the base positions.
			start.y += 2.0f;
		}
		Vector3 dir = (start-end).normalized;
		
		RaycastHit hit = new RaycastHit();
		// The cast uses radius 0.25 and has no length limit.
		if (!Physics.SphereCast(end, 0.25f, dir, out hit) ||
		    hit.collider != player.collider) {
			return false;
		}
		return true;
	}
	
	public virtual void FixedUpdate () {
		// Lasers never move; they act only through on_hit.
		if (is_laser) return;
		
		GameObject player = CharacterScript.current.gameObject;
		if (player == null) return;
		if (!is_walker) {
			return;	
		}
		
		bool should_charge = in_charge();
		if (charge_time > 0) {
			// Only enemies with a charge phase have a particle system here; it emits while
			// charging.
			ParticleSystem par = GetComponentInChildren<ParticleSystem>();
			par.enableEmission = should_charge;
		}
		
		should_move = !should_charge;
		Vector3 tpos = player.transform.position;
		if (use_los && should_move) {
			// A player 3 or more units above or below the collider's bottom halts pursuit;
			// otherwise the line-of-sight test decides.
			if (Mathf.Abs(tpos.y - collider.bounds.min.y) >= 3.0f) {
				should_move = false;
			} else {
				should_move = test_los(player, true);	
			}
		}
		
		// When false, the turn-rate limit is skipped, so a jumper snaps to face the player on the
		// step it takes off.
		bool should_turn = true;
		
		if (is_jumper) {
			if (is_grounded()) {
				should_turn = false;
				anim.set("Stopped");
				Vector3 vel = rigidbody.velocity;
				float vel_add = Random.Range(-1.0f, 1.0f);
				// One random value sets both jump speed and pitch; for example, 0.4 gives an
				// upward speed of 5.5 and a pitch of 1.2.
				vel.y = 5.0f*(1.0f+vel_add*0.25f);
				rigidbody.velocity = vel;
				audio.pitch = 1.0f+vel_add*0.5f;
				audio.PlayOneShot(jump_sound);
				fall_time = 0;
			} else {
				fall_time += Time.deltaTime;
				if (fall_time >= max_fall_time) {
					Destroy(gameObject);
					return;
				}
				anim.set("Walking");
			}
		}
		
		if (should_move || should_charge) {
			Vector3 looking_at = tpos;
			// The height is flattened so the enemy only yaws.
			looking_at.y = transform.position.y;
			
			Vector3 look_dir = looking_at-transform.position;
			Quaternion look_rot = Quaternion.LookRotation(look_dir);
			if (turn_speed != Mathf.Infinity && should_turn) {
				float max_rot_speed = turn_speed * Time.deltaTime;
				look_rot = Quaternion.RotateTowards(transform.rotation, look_rot, max_rot_speed);
			}
			
			transform.rotation = look_rot;
			
			if (should_move) {
				if (!is_jumper) {
					anim.set("Walking");
				}
				move = transform.forward.normalized * move_speed;
			}
		} 
		
		// Jumpers never reset move, so between hops they keep the last pursuit velocity.
		if (!is_jumper && !should_move) {
			anim.set("Stopped");
			move = Vector3.zero;			
		} 
		
		if (!is_jumper) {
			if (should_move) {
				if (!audio.isPlaying) {
					audio.loop = true;
					audio.clip = walk_sound;
					audio.Play();
				}
			} else {
				// Clearing loop lets the current walk clip finish instead of cutting it off.
				audio.loop = false;
			}
		}
		
		
		Vector3 velocity = rigidbody.velocity;
		// Example: a target x of 5 and a current x of 2 give a change of 3, clamped to 1, so speed
		// climbs by at most 1 per step; y is left to gravity and jumps.
		Vector3 velocity_change = move - velocity;
		velocity_change.x = Mathf.Clamp(velocity_change.x, -max_vel_change, max_vel_change);
		velocity_change.z = Mathf.Clamp(velocity_change.z, -max_vel_change, max_vel_change);
		velocity_change.y = 0;
		rigidbody.AddForce(velocity_change, ForceMode.VelocityChange);
		
		float grav = gravity * rigidbody.mass;
		if (is_flyer) {
			Vector3 pos = transform.position;
			float wanted_height = tpos.y;
			// The target height oscillates between 0.2 and 1.2 units above the player.
			wanted_height += (Mathf.Cos(Time.time)+1.0f)*0.5f;
			wanted_height += 0.2f;
			if (wanted_height >= pos.y) {
				// Below the target, the same force points upward instead.
				grav = -grav;
			}
		}
		
		rigidbody.AddForce(new Vector3(0, -grav, 0));
	}
	
	private void shoot() {
		GameObject obj = (GameObject)Instantiate(this.bullet, shoot_point.position, transform.rotation);
		// Kinematic bullets keep their own motion; others fly forward at 20 units per second.
		if (!obj.rigidbody.isKinematic) {
			obj.rigidbody.velocity = transform.forward*20.0f;
		}
		BulletScript bullet = obj.GetComponent<BulletScript>();
		AudioSource.PlayClipAtPoint(bullet.shoot_sound, transform.position);
	}
	
	private bool in_charge() {
		// A charge_time of 0 means there is no charge phase.
		if (charge_time == 0) return false;
		// Example: an interval of 0.7 and a charge of 0.3 mean charging from a shoot_time of 0.4
		// until the shot.
		return shoot_time >= (shoot_interval-charge_time);	
	}
	
	private bool should_move;
	// Update is called once per frame
	public virtual void Update () {
		if (!is_shooter) return;
		bool was_charged = in_charge();
		// Once charging has begun, it runs to the shot even if movement stops.
		if (!was_charged && !should_move) return;
		shoot_time += Time.deltaTime;
		bool is_charged = in_charge();
		if (is_charged) {
			// The charge clip starts only on the step charging begins.
			if (was_charged != is_charged) {
				audio.clip = charge_sound;
				audio.Play();
			}
			float elapse = shoot_time - (shoot_interval-charge_time);
			float diff = elapse / charge_time;
			// Pitch ramps from 0.3 to 3.3 across the charge; halfway it is 1.8.
			audio.pitch = 0.3f + diff*3f;
		}
		if (shoot_time >= shoot_interval) {
			// Subtracting instead of zeroing keeps the leftover time for the next cycle.
			shoot_time -= shoot_interval;
			audio.pitch = 1.0f;
			audio.Pause();
			shoot();
		}
	}
	
	private void apply_player_damage(GameObject obj, float damage) {
		obj.GetComponent<CharacterScript>().
			apply_damage(gameObject, damage);
	}
	
	private void on_hit(GameObject obj) {
		if (obj.tag != "Player") return;
		
		CharacterScript char_script = obj.GetComponent<CharacterScript>();
		if (char_script.hp <= 0.0f) return;
		
		if (is_laser) {
			if (!test_sphere_los(obj, false)) {
				return;
			}
			make_laser(obj);
			return;
		}
		
		// OnTriggerStay also calls this, so damage can repeat every step while the player stays in
		// contact.
		apply_player_damage(obj, Random.Range(10.0f, 20.0f));
	}
	void OnTriggerStay(Collider other) {
		on_hit(other.gameObject);
	}
	
	void OnTriggerEnter(Collider other) {
		on_hit(other.gameObject);
	}
	void OnCollisionEnter(Collision col) {
		on_hit(col.gameObject);
	}
	
	private void try_drop(){
		// Each chance gets its own roll, and the gun roll only happens if the laser roll fails;
		// with 0.5 each, a gun drops a quarter of the time.
		if(laser_drop_chance >= Random.value){
			GameSceneScript.drop_laser(transform.position);
		}else if(gun_drop_chance >= Random.value){
			GameSceneScript.drop_gun(transform.position);
		}
	}
	
	public virtual void apply_damage(GameObject obj, 
		float damage) {
		health -= damage;
		if (health <= 0.0f) {
			AudioSource.PlayClipAtPoint(destroy_sound, transform.position);
			GameSceneScript.explode(anim.current,
				anim.get_meta(),
				15.0f, block_size);
			try_drop();
			Destroy(gameObject);
		} else {
			// Pitch is reset because jumps and charging change it.
			audio.pitch = 1.0f;
			audio.PlayOneShot(hit_sound);
			anim.show_hit();
		}
	}
}
