/*
 * Drives a physics-based player. FixedUpdate turns camera-relative input into clamped velocity
 * changes, checks for ground, adds extra gravity and handles jumps. Update handles aiming, firing,
 * the health bar, the restart after death, grabbing wire ends and footstep sounds. Start sets the
 * static current field, builds the weapons list and reads components, so it must run before
 * set_weapon, add_ammo or apply_damage. Air steering is limited by control and control_magnitude,
 * which on_velocity_change resets and SmoothDamp restores. set_joint creates and removes a hand
 * joint to a wire end, and its has_joint and lock_shoot flags also gate is_shooting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterScript : MonoBehaviour
{
    /// <summary>
    /// Target horizontal speeds in units per second: walking, running on the ground, and running
    /// while airborne.
    /// </summary>
    public const float move_speed = 5f;
    public const float run_speed = 7.5f;
    public const float jump_run_speed = 9.2f;
    /// <summary>
    /// Largest change per axis applied in one FixedUpdate step for walking, ground running and air
    /// running, so these set how quickly the body reaches its target speed.
    /// </summary>
    public const float walk_vel_change = 0.5f;
    public const float run_ground_vel_change = 1.2f;
    public const float run_vel_change = 0.4f;
    public const float normal_rotate_speed = 14f;
    public const float look_rotate_speed = 20f;
    /// <summary>
    /// control eases back to control_amount over roughly control_time seconds after a launch sets
    /// it to 0.
    /// </summary>
    private const float control_amount = 1f;
    private const float control_time = 1f;
    public const float jump_height = 2.6f;
    public const float shoot_delay = 0.15f;
    public const bool use_aim_input = false;
    /// <summary>
    /// Horizontal speed at the last launch; get_max keeps the air speed near this while control is
    /// low.
    /// </summary>
    private float control_magnitude;
    private float control_vel;
    /// <summary>
    /// Set once a shot fires, so later shots in the same hold skip the facing-angle test in
    /// is_shooting.
    /// </summary>
    private bool angle_reached;
    /// <summary>
    /// Rotation the body slerps toward; is_shooting compares the current rotation with it.
    /// </summary>
    private Quaternion target_rot = Quaternion.identity;
    private float rotate_speed;
    private float jump_speed;
    /// <summary>
    /// Last animation frame index seen, so each footstep frame plays its sound once.
    /// </summary>
    private int walk_index;
    public Rigidbody bullet;
    public GameObject laser_beam;
    public GameObject rocket;
    public AudioClip jump_sound;
    public AudioClip walk_sound_1;
    public AudioClip walk_sound_2;
    public AudioClip air_sound;
    public AudioClip player_hit;
    public AudioClip player_die;
    public AudioClip take_sound;
    public AudioClip leave_sound;
    public AudioClip land_sound;
    public AudioClip spawn_sound;
    public Light shoot_light;
    private AnimateScript anim;
    public TextMesh ammo_label;
    public TextMesh hp_label;
    public GameObject hp_quad;
    /// <summary>
    /// Full-health scale of the bar; Update scales its x by display_hp / 100.
    /// </summary>
    private Vector3 hp_quad_scale;
    /// <summary>
    /// Counts down in Update; a shot is allowed only at or below zero, and firing resets it to the
    /// weapon's delay.
    /// </summary>
    private float current_shoot_delay;
    [NonSerialized]
    public float hp;
    /// <summary>
    /// Eased toward hp, so the bar and label drain smoothly instead of jumping.
    /// </summary>
    public float display_hp;
    private float hp_change_vel;
    public GameObject hud_gun;
    public GameObject hud_laser;
    public GameObject hud_rpg;
    [NonSerialized]
    public float control = control_amount;
    private float restart_time = 2f;
    /// <summary>
    /// Set in FixedUpdate when the movement direction changes; Update copies last_move_vec into
    /// look_vec when not shooting.
    /// </summary>
    private bool move_vec_changed;
    /// <summary>
    /// Once the right stick is used, mouse aiming is skipped for the lifetime of this object.
    /// </summary>
    private bool use_gamepad;
    private Vector3 last_move_vec = Vector3.zero;
    private Vector3 look_vec = Vector3.zero;
    /// <summary>
    /// Seconds since the jump sound last played; it limits that sound to once per 0.1 s while Jump
    /// is held.
    /// </summary>
    private float last_jump;
    public Transform shoot_point;
    [NonSerialized]
    public SpringScript last_spring;
    [NonSerialized]
    public static CharacterScript current;
    /// <summary>
    /// Fire1 state from the previous Update, used to detect the frame it is pressed.
    /// </summary>
    private bool old_get_joint;
    /// <summary>
    /// Set when a wire is released so the held Fire1 press that released it does not also fire; it
    /// clears when Fire1 is let go.
    /// </summary>
    private bool lock_shoot;
    private List<WeaponBase> weapons = new List<WeaponBase>();
    private Animator animator;
    public WeaponID active_weapon;
    private bool has_joint;
    private ConfigurableJoint hand_joint;
    private RopeScript wire;

    /// <summary>
    /// Static, so it survives level reloads: the first Start fades in from black, and later Starts
    /// (after a death reload) show the spawn flash instead.
    /// </summary>
    private static bool show_fade = true;

    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        current = this;
        hand_joint = GetComponent<ConfigurableJoint>();
        weapons.Add(new GunWeapon(this, hud_gun));
        weapons.Add(new LaserWeapon(this, hud_laser));
        weapons.Add(new RPGWeapon(this, hud_rpg));
        hp_quad_scale = hp_quad.transform.localScale;
        anim = GetComponentInChildren<AnimateScript>();
        anim.set("Stopped");
        // Launch speed from v = sqrt(2gh); with the default gravity of -9.81 and height 2.6 this
        // is sqrt(51.0), about 7.14.
        jump_speed = Mathf.Sqrt(jump_height * 2f * -Physics.gravity.y);
        set_hp(100f);
        // set_weapon first deactivates whatever active_weapon holds, then activates the gun.
        set_weapon(WeaponID.Gun);
        if (show_fade)
        {
            show_fade = false;
            GameSceneScript.set_color(Color.black);
        }
        else
        {
            show_heal(true);
        }
    }

    /// <summary>
    /// Returns a heading in radians in the XZ plane so that a line offset sideways by d from
    /// (x2,y2) passes through (x1,y1): atan2 gives the direct angle and asin(d/dist) turns it
    /// aside. Example: target (10,0), centre (0,0), d 0 gives 0, so Update looks along +x. When
    /// dist is smaller than |d|, asin yields NaN.
    /// </summary>
    private float circle_tangent_angle(float x1, float y1, float x2, float y2, float d)
    {
        float a = y1 - y2;
        float b = x1 - x2;
        float dist = Mathf.Sqrt(b * b + a * a);
        float angle = Mathf.Asin(d / dist);
        angle -= Mathf.Atan2(a, b);
        angle = -angle;
        return angle;
    }

    /// <summary>
    /// Casts straight down from 1 unit above a foot point (box centre shifted by x_off and z_off
    /// times the half-size), 1.05 units long, so only surfaces near foot level count. A hit counts
    /// as ground only if its slope is under 50 degrees.
    /// </summary>
    private bool test_ray(Vector3 p, Vector3 size, float x_off, float z_off)
    {
        size.y = 0f;
        size.x *= x_off;
        size.z *= z_off;
        p += size;
        Vector3 start_pos = transform.TransformPoint(p);
        start_pos.y += 1f;

        RaycastHit hit;
        int layers = GameSceneScript.get_col_layers();
        if (Physics.Raycast(start_pos, -Vector3.up, out hit, 1.05f, layers))
        {
            float angle = Vector3.Angle(transform.up, hit.normal);
            if (angle < 50f)
            {
                return true;
            }
        }
        return false;
    }
    private bool is_grounded()
    {
        // Rising at 5 or more, or falling faster than 10, counts as airborne without any raycast;
        // a jump at about 7.14 is therefore not grounded on the next step.
        float velo = rigidbody.velocity.y;
        if (velo >= 5f || velo < -10f)
        {
            return false;
        }
        // The cast throws if the collider is not a BoxCollider.
        var b = (BoxCollider)collider;
        Vector3 p = b.center;
        p.y = 0f;
        // Five probes, at the centre and four corners of the box shrunk to 80% of its half-size,
        // so standing on an edge still counts.
        Vector3 size = b.size * 0.5f * 0.8f;
        if (test_ray(p, size, 0f, 0f)) return true;
        if (test_ray(p, size, -1f, -1f)) return true;
        if (test_ray(p, size, -1f, 1f)) return true;
        if (test_ray(p, size, 1f, 1f)) return true;
        if (test_ray(p, size, 1f, -1f)) return true;
        return false;
    }
    private bool is_running()
    {
        // Running is the default; holding Fire3 walks.
        return !Input.GetButton("Fire3");
    }
    /// <summary>
    /// Fire1 must be held, no wire held, no release lock, and the weapon usable. With test_angle,
    /// the body must also face within 6 degrees of target_rot unless a shot already fired this
    /// hold.
    /// </summary>
    private bool is_shooting(bool test_angle)
    {
        if (Input.GetAxis("Fire1") <= 0)
        {
            return false;
        }
        if (has_joint)
        {
            return false;
        }
        if (lock_shoot)
        {
            return false;
        }
        if (test_angle)
        {
            if (!angle_reached)
            {
                if (Quaternion.Angle(target_rot, transform.rotation) >= 6)
                {
                    return false;
                }
            }
        }
        if (!weapons[(int)active_weapon].is_usable())
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Dead zone per axis applied after the camera transform; for example (0.15, 0, 0.9) becomes
    /// (0, 0, 0.9).
    /// </summary>
    private Vector3 filter_vec(Vector3 v)
    {
        if (Mathf.Abs(v.x) <= 0.2f) v.x = 0;
        if (Mathf.Abs(v.y) <= 0.2f) v.y = 0;
        if (Mathf.Abs(v.z) <= 0.2f) v.z = 0;
        return v;
    }

    /// <summary>
    /// Keeps the direction of a but blends its speed toward max(|a|, control_magnitude) as control
    /// falls. Example: |a| 9.2, control_magnitude 14, control 0.5 gives 9.2 + 4.8 * 0.5 = 11.6. A
    /// zero a stays zero.
    /// </summary>
    private Vector3 get_max(Vector3 a, Vector3 b)
    {
        a.y = b.y = 0f;
        float temp = Mathf.Max(a.magnitude, control_magnitude);
        temp = a.magnitude + ((temp - a.magnitude) * (1f - control) * control_amount);
        return a.normalized * temp;
    }
    /// <summary>
    /// Called when something outside changes the velocity: it records the horizontal speed and
    /// drops control to 0, so air steering does not brake the launch at once.
    /// </summary>
    public void on_velocity_change()
    {
        animator.Play("Jumping");
        control = 0f;
        Vector3 temp = rigidbody.velocity;
        temp.y = 0f;
        control_magnitude = temp.magnitude;
    }
    void FixedUpdate()
    {
        // After death, no movement forces are applied.
        if (hp <= 0)
        {
            return;
        }

        control = Mathf.SmoothDamp(control, control_amount, ref control_vel, control_time);
        // Inside FixedUpdate, Time.deltaTime is the fixed step.
        last_jump += Time.deltaTime;

        bool is_grounded = this.is_grounded();
        bool is_running = this.is_running();

        float horiz;
        float vert;
        // Input is zeroed during dialogue, but forces still run so the body slows to a stop.
        if (DialogScript.is_active())
        {
            horiz = vert = 0f;
        }
        else
        {
            horiz = Input.GetAxis("Horizontal");
            vert = Input.GetAxis("Vertical");
        }
        Vector3 move_vec = new Vector3(horiz, 0f, vert);
        move_vec = Camera.main.transform.TransformDirection(move_vec);
        move_vec.y = 0f;
        move_vec = filter_vec(move_vec);

        move_vec = move_vec.normalized;
        // Touching ground restores full control at once, not gradually.
        if (is_grounded)
        {
            last_spring = null;
            control = control_amount;
            control_vel = 0f;
            animator.Play("Empty");
        }
        // Only a non-zero vector is rounded, since a zero vector has no direction.
        if (move_vec != Vector3.zero)
        {
            move_vec = GameSceneScript.round_direction(move_vec, 45f);
        }

        // In the air, rising or barely falling (vertical speed above -1) shows Jumping; a real
        // fall uses the walk, run or stop state from input.
        if (!is_grounded)
        {
            if (rigidbody.velocity.y > -1f)
            {
                anim.set("Jumping");
            }
            else if (move_vec.magnitude >= 0.5f)
            {
                if (is_running)
                {
                    anim.set("Running");
                }
                else
                {
                    anim.set("Walking");
                }
            }
            else
            {
                anim.set("Stopped");
            }
        }
        else if (move_vec.magnitude >= 0.5f)
        {
            if (is_running)
            {
                anim.set("Running");
            }
            else
            {
                anim.set("Walking");
            }
        }
        else
        {
            anim.set("Stopped");
        }

        float vel_change;
        float ms;
        if (is_running)
        {
            if (is_grounded)
            {
                vel_change = run_ground_vel_change;
                ms = run_speed;
            }
            else
            {
                vel_change = run_vel_change;
                ms = jump_run_speed;
            }
        }
        else
        {
            ms = move_speed;
            vel_change = walk_vel_change;
        }

        // Only non-zero changes are recorded, so letting go of the stick keeps the last facing.
        if (move_vec != Vector3.zero && move_vec != last_move_vec)
        {
            move_vec_changed = true;
            last_move_vec = move_vec;
        }

        move_vec = move_vec * ms;
        Vector3 v = rigidbody.velocity;

        if (!is_grounded)
        {
            move_vec = get_max(move_vec, v);
        }

        // Change toward the target, clamped per axis. Example: walking from rest toward x = 5 adds
        // at most 0.5 per step, taking ten physics steps.
        Vector3 change = move_vec - v;
        change.x = Mathf.Clamp(change.x, -vel_change, vel_change);
        change.z = Mathf.Clamp(change.z, -vel_change, vel_change);
        change.y = 0f;
        rigidbody.AddForce(change, ForceMode.VelocityChange);

        // Extra downward force equal to gravity times mass every step, on top of whatever gravity
        // the rigidbody itself receives.
        float gravity = Physics.gravity.y * rigidbody.mass;
        rigidbody.AddForce(new Vector3(0f, gravity, 0f));

        if (DialogScript.is_active())
        {
            return;
        }

        // Sets the vertical speed directly; holding Jump cannot retrigger while rising, because
        // is_grounded rejects speeds of 5 or more.
        if (this.is_grounded() && Input.GetButton("Jump"))
        {
            animator.Play("Jumping");
            if (last_jump >= 0.1f)
            {
                last_jump = 0.0f;
                audio.PlayOneShot(jump_sound);
            }
            var temp = rigidbody.velocity;
            temp.y = jump_speed;
            rigidbody.velocity = temp;
        }

        GameSceneScript.print(0, Time.deltaTime.ToString());
    }

    private void enable_gamepad()
    {
        if (use_gamepad)
        {
            return;
        }
        use_gamepad = true;
        GameSceneScript.use_gamepad = true;
    }
    /// <summary>
    /// The right stick beyond 0.3 sets look_vec and the faster turn speed. Otherwise the last
    /// look_vec (from mouse aim or movement) is kept. The slerp moves a rotate_speed * deltaTime
    /// fraction of the remaining angle each frame.
    /// </summary>
    private void update_direction()
    {
        Vector3 vec;
        float horiz = Input.GetAxis("RightHorizontal");
        float vert = Input.GetAxis("RightVertical");
        Vector3 stick = new Vector3(horiz, 0f, vert);
        if (stick.magnitude >= 0.3f)
        {
            enable_gamepad();
            vec = Camera.main.transform.TransformDirection(stick);
            vec.y = 0;
            vec = vec.normalized;
            look_vec = vec;
            rotate_speed = look_rotate_speed;
        }
        else
        {
            vec = look_vec;
        }
        if (vec == Vector3.zero)
        {
            return;
        }
        target_rot = Quaternion.LookRotation(vec, Vector3.up);
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rot, rotate_speed * Time.deltaTime);
    }
    /// <summary>
    /// A blue screen tint and zoom, with the spawn sound on respawn or the powerup sound on a
    /// pickup.
    /// </summary>
    public void show_heal(bool is_spawn)
    {
        GameSceneScript.set_color(0.133f, 0.318f, 1f);
        GameSceneScript.make_zoom();
        if (is_spawn)
        {
            AudioSource.PlayClipAtPoint(spawn_sound, transform.position);
        }
        else
        {
            AudioSource.PlayClipAtPoint(GameSceneScript.script.powerup_sound, transform.position);
        }
    }
    public void add_ammo(int change, WeaponID id)
    {
        WeaponBase weapon = weapons[(int)id];
        weapon.add_ammo(change);
        // Switches only to a weapon with a higher id, so the enum order acts as a priority.
        if (id > active_weapon)
        {
            set_weapon(id);
        }
    }
    public void set_hp(float hp)
    {
        this.hp = Mathf.Max(0, hp);
    }
    public void apply_damage(GameObject obj, float damage)
    {
        // Damage after death is ignored, so the death effects run once.
        if (hp <= 0)
        {
            return;
        }
        set_hp(hp - damage);
        GameSceneScript.set_shake();
        GameSceneScript.set_color(0.85f, 0.20f, 0.20f);

        if (hp <= 0)
        {
            GameSceneScript.explode(anim.current, anim.get_meta(), 15f, 3f, false);
            audio.PlayOneShot(player_die);
            // On death the body stops animating, drops any wire, and becomes kinematic and a
            // trigger, so it no longer collides.
            anim.enabled = false;
            set_joint(null);
            rigidbody.isKinematic = true;
            collider.isTrigger = true;
        }
        else
        {
            audio.PlayOneShot(player_hit);
            // Knockback follows the attacker's forward direction, tilted upward, with a size of 14.
            Vector3 knockback = obj.transform.forward;
            knockback.y += 0.3f;
            knockback = knockback.normalized * 14f;
            rigidbody.AddForce(knockback, ForceMode.VelocityChange);
        }
    }
    /// <summary>
    /// The list is indexed by casting WeaponID, so its order Gun, Laser, RPG must match the enum
    /// values.
    /// </summary>
    private void set_weapon(WeaponID weapon)
    {
        WeaponBase last = weapons[(int)active_weapon];
        last.deactivate();
        active_weapon = weapon;
        weapons[(int)active_weapon].activate();
    }
    /// <summary>
    /// Picks the weapon with the highest index that still has ammo, or weapons[0] if none has any.
    /// </summary>
    private void set_weapon()
    {
        // quick and dirty
        for (int n = weapons.Count - 1; n >= 0; n--)
        {
            WeaponBase weapon = weapons[n];
            if (weapon.ammo > 0)
            {
                set_weapon(weapon.id);
                return;
            }
        }
        set_weapon(weapons[0].id);
    }
    public WeaponBase get_weapon(WeaponID weapon)
    {
        return weapons[(int)weapon];
    }

    public bool has_ammo()
    {
        return get_weapon(active_weapon).ammo > 0;
    }

    void Update()
    {
        // Dialogue freezes everything here, including the health bar and the restart timer.
        if (DialogScript.is_active())
        {
            return;
        }

        display_hp = Mathf.SmoothDamp(display_hp, hp, ref hp_change_vel, 0.5f);
        Vector3 s = hp_quad_scale;
        // Example: display_hp 40 scales the bar to 0.4 of its full width.
        s.x *= display_hp / 100f;
        hp_quad.transform.localScale = s;
        if (hp <= 0f)
        {
            hp_label.text = string.Empty;
        }
        else
        {
            hp_label.text = Mathf.Round(display_hp).ToString();
        }

        // While dead, this counts down 2 s, reloads the current level once, and skips all other
        // input.
        if (hp <= 0)
        {
            if (restart_time > 0f)
            {
                restart_time -= Time.deltaTime;
                if (restart_time <= 0f)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
            }

            return;
        }

        current_shoot_delay -= Time.deltaTime;
        // Reset every frame; mouse or stick aiming raises it for this frame.
        rotate_speed = normal_rotate_speed;

        // While not shooting, the body turns to face the last movement direction if it changed.
        if (!is_shooting(false))
        {
            angle_reached = false;
            if (move_vec_changed)
            {
                look_vec = last_move_vec;
            }
            move_vec_changed = false;
        }

        if (is_shooting(false) && !use_gamepad)
        {
            // Intersects the cursor ray with a horizontal plane at muzzle height to find the aimed
            // point.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 shoot_pos = shoot_point.position;
            Plane plane = new Plane(Vector3.up, shoot_pos);
            float distance;
            plane.Raycast(ray, out distance);
            Vector3 click = ray.GetPoint(distance);

            Vector3 own_pos = transform.position;

            // The muzzle's sideways offset, scaled; passing it negated turns the body until the
            // muzzle line, not its centre, passes through the click.
            float offset = shoot_point.localPosition.x;
            offset *= transform.localScale.x;

            float angle = circle_tangent_angle(click.x, click.z, own_pos.x, own_pos.z, -offset);

            // NaN when the click is closer than the muzzle offset; the previous look_vec is then
            // kept.
            if (!double.IsNaN(angle))
            {
                look_vec = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                rotate_speed = look_rotate_speed;
            }
        }

        update_direction();

        // After this block get_joint is true only on the frame Fire1 is pressed.
        bool get_joint = Input.GetAxis("Fire1") > 0;
        lock_shoot = lock_shoot && get_joint;
        {
            bool old_get = old_get_joint;
            old_get_joint = get_joint;
            if (get_joint == old_get)
            {
                get_joint = false;
            }
        }

        // While a wire is held, update_joint runs every frame that has no press, to check that the
        // wire end still exists. A press while holding releases the wire, and a press while free
        // tries to grab one.
        if (get_joint && !has_joint || has_joint && !get_joint)
        {
            update_joint();
        }
        else if (get_joint && has_joint)
        {
            set_joint(null);
        }

        if (is_shooting(true) && current_shoot_delay <= 0f)
        {
            angle_reached = true;
            WeaponBase weapon = weapons[(int)active_weapon];
            if (weapon.use())
            {
                GameSceneScript.use_cursor();

                shoot_light.intensity = 0.7f;
                current_shoot_delay = weapon.shoot_delay;
                if (weapon.ammo <= 0)
                {
                    set_weapon();
                }
            }
        }

        // update the shooting light
        shoot_light.intensity -= Time.deltaTime * 4;

        // play footstep sounds when walking
        bool grounded = is_grounded();

        // During walk or run frames 1 and 3 play footsteps, or the air sound when not grounded.
        if (anim.anim_name != "Stopped")
        {
            if (anim.anim_name != "Jumping")
            {
                int index = anim.animation_index;
                if (index != walk_index)
                {
                    walk_index = index;
                    switch (walk_index)
                    {
                        case 1:
                            if (grounded)
                            {
                                audio.PlayOneShot(walk_sound_1);
                            }
                            else
                            {
                                audio.PlayOneShot(air_sound);
                            }
                            break;
                        case 3:
                            if (grounded)
                            {
                                audio.PlayOneShot(walk_sound_2);
                            }
                            else
                            {
                                audio.PlayOneShot(air_sound);
                            }
                            break;
                    }
                }
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // The landing sound plays only for impacts faster than 16.
        if (other.relativeVelocity.magnitude <= 16f)
        {
            return;
        }
        audio.PlayOneShot(land_sound);
    }

    /// <summary>
    /// While a joint component exists, this only releases once the wire's end body is gone. If the
    /// joint broke, Unity removes it, hand_joint then tests false, and the has_joint branch
    /// releases.
    /// </summary>
    void update_joint()
    {
        if (hand_joint)
        {
            if (wire.end_joint == null)
            {
                set_joint(null);
            }
            return;
        }

        if (has_joint)
        {
            set_joint(null);
            return;
        }

        // check every wire endpoint
        GameObject[] list = GameObject.FindGameObjectsWithTag("Wire");
        // Grabs a wire end within 3 units of the muzzle; the first one in the list is taken.
        foreach (GameObject item in list)
        {
            RopeScript script = item.GetComponent<RopeScript>();
            Rigidbody b = script.end_joint;

            if (b != null)
            {
                Vector3 p0 = shoot_point.position;
                Vector3 p1 = b.transform.position;
                float dist = (p0 - p1).magnitude;

                if (dist < 3f)
                {
                    set_joint(b);
                    wire = script;
                    break;
                }
            }
        }
    }

    SoftJointLimit get_limit(float v)
    {
        return new SoftJointLimit
        {
            limit = v
        };
    }

    /// <summary>
    /// Does nothing when the requested state matches has_joint.
    /// </summary>
    void set_joint(Rigidbody b)
    {
        if ((b != null) == has_joint)
        {
            return;
        }
        has_joint = b != null;
        if (!b)
        {
            // The press that releases a wire is still held, so lock_shoot keeps it from firing a
            // shot.
            lock_shoot = true;
            if (hand_joint)
            {
                Destroy(hand_joint);
            }
            audio.PlayOneShot(leave_sound);
            wire = null;
            return;
        }

        GameSceneScript.use_cursor();
        // A new joint is added for each grab. Its linear motion is locked to the wire end, with
        // the connected anchor half a unit behind it, and it breaks above a force of 500.
        hand_joint = gameObject.AddComponent<ConfigurableJoint>();
        hand_joint.autoConfigureConnectedAnchor = false;
        hand_joint.anchor = new Vector3(8, 25, 14);
        hand_joint.axis = Vector3.forward;
        hand_joint.connectedAnchor = new Vector3(0f, 0f, -0.5f);
        hand_joint.secondaryAxis = Vector3.back;
        hand_joint.breakForce = 500;
        hand_joint.linearLimit = get_limit(65);
        hand_joint.lowAngularXLimit = get_limit(-30);
        hand_joint.highAngularXLimit = get_limit(30);
        hand_joint.angularYLimit = get_limit(30);
        hand_joint.angularZLimit = get_limit(30);
        hand_joint.xMotion = ConfigurableJointMotion.Locked;
        hand_joint.yMotion = ConfigurableJointMotion.Locked;
        hand_joint.zMotion = ConfigurableJointMotion.Locked;
        hand_joint.connectedBody = b;
        audio.PlayOneShot(take_sound);
    }
}
