// The levels, built in code as a Unity scene would hold them, with blank placeholder art: plain
// materials, named sound clips with a length, small solid voxel frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each public method builds one level; Program.start registers them as levels 0 and 1, and
/// Host.load_level runs them with Awake held back until the whole level exists.
/// </summary>
public static class Levels
{
    /// <summary>
    /// A new Material per call; level1 makes each colour once and shares it between objects.
    /// </summary>
    static Material plain(float r, float g, float b) => new Material(Shader.Find("Diffuse")) { color = new Color(r, g, b) };
    /// <summary>
    /// Clips are told apart by name; the length defaults to 0.2 seconds and is set where it
    /// differs, as 30 for boss_music.
    /// </summary>
    static AudioClip sound(string name, float length = 0.2f) => new AudioClip(name, length);

    static GameObject make(string name, Vector3 position, GameObject parent = null, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        // The parent setter keeps the world position, and the next line sets it anew, so positions
        // here are world ones: Cursor, made at (1000, 0, 2) under the HUD camera at (1000, 0, 0),
        // gets local (0, 0, 2).
        if (parent != null) g.transform.parent = parent.transform;
        g.transform.position = position;
        return g;
    }

    static BoxCollider box(GameObject g, Vector3 center, Vector3 size, bool trigger = false)
    {
        var b = g.AddComponent<BoxCollider>();
        b.center = center;
        b.size = size;
        b.isTrigger = trigger;
        return b;
    }

    static Rigidbody body(GameObject g, bool gravity = true, bool kinematic = false)
    {
        var r = g.AddComponent<Rigidbody>();
        r.useGravity = gravity;
        r.isKinematic = kinematic;
        return r;
    }

    static T look<T>(GameObject g, Material m) where T : Renderer
    {
        var r = g.AddComponent<T>();
        r.material = m;
        return r;
    }

    /// <summary>
    /// Marks the object and its children as a prefab and takes them out of the scene, so only
    /// copies made by Instantiate take part; returns the object so calls can be chained.
    /// </summary>
    static GameObject prefab(GameObject g)
    {
        Host.make_prefab(g);
        return g;
    }

    /// A voxel model: one child a state, each holding frames of a solid grid centred on x and z.
    static void model(GameObject owner, int x, int y, int z, Material m, params string[] states)
    {
        // One child per state; AnimateScript finds it because its first child carries VoxelData.
        foreach (string state in states)
        {
            GameObject anim = make(state, owner.transform.position, owner);
            // Walking and Running get four frames and other states one: Walking0 to Walking3, but
            // only Stopped0.
            for (int n = 0; n < (state == "Walking" || state == "Running" ? 4 : 1); n++)
            {
                GameObject frame = make(state + n, owner.transform.position, anim);
                look<MeshRenderer>(frame, m);
                var data = frame.AddComponent<VoxelData>();
                data.x_size = x;
                data.y_size = y;
                data.z_size = z;
                // Centred on x and z only, so the model stands on the owner's origin: an x of 10
                // gives x_offset -5, and y_offset stays 0.
                data.x_offset = -x / 2f;
                data.z_offset = -z / 2f;
                // Every cell is filled, so the grid is solid and only its outer layer is surface;
                // the player's 10×20×10 grid has 2000 cells per frame.
                data.voxels = new Material[x * y * z];
                for (int i = 0; i < data.voxels.Length; i++) data.voxels[i] = m;
            }
        }
    }

    static Camera camera(string name, Vector3 position, Quaternion rotation, float size, string tag = "Untagged")
    {
        GameObject g = make(name, position, null, tag);
        g.transform.rotation = rotation;
        var c = g.AddComponent<Camera>();
        c.orthographicSize = size;
        return c;
    }

    public static void logo()
    {
        camera("Main Camera", Vector3.zero, Quaternion.identity, 5f, "MainCamera").gameObject.AddComponent<LogoSceneScript>();
    }

    /// <summary>
    /// Enemy bullets are kinematic and moved by BulletScript at speed; player bullets are dynamic
    /// and get velocity 20 from WeaponBase.shoot, so speed 10 matters only for enemy ones.
    /// </summary>
    static GameObject bullet(string name, Material m, AudioClip shot, float damage, bool hurts_player, float size)
    {
        GameObject g = make(name, Vector3.zero);
        body(g, false, hurts_player);
        // A trigger, so hits arrive in BulletScript.OnTriggerEnter without the bullet being pushed
        // back.
        box(g, Vector3.zero, Vector3.one * size, true);
        look<MeshRenderer>(g, m);
        var b = g.AddComponent<BulletScript>();
        b.shoot_sound = shot;
        b.damage = damage;
        b.hurts_player = hurts_player;
        b.speed = 10f;
        return prefab(g);
    }

    /// <summary>
    /// A pickup that falls and rests on solid ground; it is left in the scene, so a caller that
    /// wants a template wraps it in prefab.
    /// </summary>
    static GameObject drop(string name, Vector3 position, WeaponID type, int ammo, Material m)
    {
        GameObject g = make(name, position);
        g.layer = 2; // Ignore Raycast: a drop hides no one from an enemy's sight
        body(g);
        box(g, Vector3.zero, Vector3.one * 0.5f);
        look<MeshRenderer>(g, m);
        var d = g.AddComponent<DropScript>();
        d.drop_type = type;
        d.ammo = ammo;
        return g;
    }

    static EnemyScript enemy(string name, Material m, string tag = "Enemy")
    {
        GameObject g = make(name, Vector3.zero, null, tag);
        body(g, false);
        // Centre 0.8 and height 1.6 put the collider's bottom at the origin, level with the
        // model's feet.
        box(g, new Vector3(0f, 0.8f, 0f), new Vector3(1f, 1.6f, 1f));
        g.AddComponent<AudioSource>();
        model(g, 2, 3, 2, m, "Stopped", "Walking");
        g.AddComponent<AnimateScript>();
        var e = g.AddComponent<EnemyScript>();
        e.hit_sound = sound("enemy_hit");
        e.destroy_sound = sound("enemy_destroy");
        e.jump_sound = sound("enemy_jump");
        e.walk_sound = sound("enemy_walk", 0.5f);
        e.charge_sound = sound("enemy_charge");
        return e;
    }

    static GameObject generator(string name, Vector3 position, params WaveData[] waves)
    {
        GameObject g = make(name, position);
        var s = g.AddComponent<GeneratorScript>();
        s.waves = new List<WaveData>(waves);
        s.generate_sound = sound("generate");
        return g;
    }

    static DialogType line(string character, string text) => new DialogType { character = character, text = text };

    /// <summary>
    /// Layer 8 is the one game.col_layers selects; content holds what the crate carries, which in
    /// level1 is an inactive scene object or a prefab.
    /// </summary>
    static CrateScript crate(string name, Vector3 position, Material m, params GameObject[] content)
    {
        GameObject g = make(name, position);
        g.layer = 8;
        box(g, Vector3.zero, Vector3.one * 2f);
        model(g, 4, 4, 4, m, "Stopped");
        g.AddComponent<AnimateScript>();
        var c = g.AddComponent<CrateScript>();
        c.content = content;
        c.destroy_sound = sound("crate_destroy");
        c.hit_sound = sound("crate_hit");
        return c;
    }

    static DoorScript door(string name, Vector3 position, Transform next, MachineScript machine, int end_wave)
    {
        GameObject g = make(name, position);
        box(g, Vector3.zero, new Vector3(4f, 3f, 1f), true);
        g.AddComponent<AudioSource>();
        make("Panel", position, g).AddComponent<Animation>();
        var d = g.AddComponent<DoorScript>();
        d.next = next;
        d.machine = machine;
        d.end_wave = end_wave;
        return d;
    }

    public static void level1()
    {
        Material grey = plain(0.5f, 0.5f, 0.5f), white = plain(1f, 1f, 1f), red = plain(0.8f, 0.2f, 0.2f),
            blue = plain(0.2f, 0.3f, 0.9f), green = plain(0.3f, 0.8f, 0.3f), yellow = plain(0.9f, 0.8f, 0.2f);

        // The scene controller, built first: the others use it in their Start.
        GameObject scene = make("GameScene", Vector3.zero);
        var game = scene.AddComponent<GameSceneScript>();
        GameObject particle = prefab(make("Particle", Vector3.zero));
        body(particle);
        look<MeshRenderer>(particle, white);
        game.particle = particle;
        game.permanence_particle = particle;
        game.laser_drop = prefab(drop("LaserDrop", Vector3.zero, WeaponID.Laser, 10, blue));
        game.gun_drop = prefab(drop("GunDrop", Vector3.zero, WeaponID.Gun, 20, yellow));
        // 1 << 8 = 256, a mask with only layer 8: the layer of the ground, the crates and the
        // machine.
        game.col_layers = 1 << 8;
        game.flash_material = white;
        game.transparent_shader = Shader.Find("Transparent/Diffuse");
        game.unlit_shader = Shader.Find("Unlit");
        game.cube_mesh = new Mesh();
        game.finish_sound = sound("finish", 1f);
        game.powerup_sound = sound("powerup");
        game.particle_sound = sound("particle");
        game.explode_sound = sound("explode");
        game.boss_music = sound("boss_music", 30f);
        game.boss_appear_sound = sound("boss_appear");
        game.win_sound = sound("win", 2f);
        game.zoom_curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.15f, 0.85f), new Keyframe(0.5f, 1f));

        // The HUD: its own camera, the cursor, the flash quad, labels, hp bar and weapon icons.
        Camera hud = camera("HUD Camera", new Vector3(1000f, 0f, 0f), Quaternion.identity, 5f);
        // At x = 1000, far off the 40-wide ground; HUD items are placed near it and parented to
        // it.
        game.hud_camera = hud;
        game.cursor = make("Cursor", new Vector3(1000f, 0f, 2f), hud.gameObject);
        game.fullscreen_quad = make("FullscreenQuad", new Vector3(1000f, 0f, 1f), hud.gameObject);
        // Black at zero alpha: the quad covers the view but shows nothing until its alpha rises.
        look<MeshRenderer>(game.fullscreen_quad, new Material(Shader.Find("Transparent/Diffuse")) { color = new Color(0f, 0f, 0f, 0f) });

        // The player: feet at its origin, scaled so that one model unit is 0.1.
        GameObject player = make("Player", Vector3.zero, null, "Player");
        player.transform.localScale = Vector3.one * 0.1f;
        body(player);
        // In the player's local units: at scale 0.1 this box is 1×2×1 in the world, from the feet
        // up.
        box(player, new Vector3(0f, 10f, 0f), new Vector3(10f, 20f, 10f));
        player.AddComponent<AudioSource>();
        GameObject figure = make("Model", Vector3.zero, player);
        model(figure, 10, 20, 10, green, "Stopped", "Walking", "Running", "Jumping");
        // On Model, whose children are the state animations; on Player it would find none.
        figure.AddComponent<AnimateScript>();
        figure.AddComponent<Animator>();
        make("Listener", new Vector3(0f, 1f, 0f), player).AddComponent<ListenerScript>();
        var hero = player.AddComponent<CharacterScript>();
        // With the player at the origin, the shoot point is 1 up, 0.3 right and 0.8 ahead along
        // +z; the light shares the spot.
        hero.shoot_point = make("ShootPoint", new Vector3(0.3f, 1f, 0.8f), player).transform;
        hero.shoot_light = make("ShootLight", new Vector3(0.3f, 1f, 0.8f), player).AddComponent<Light>();
        // bullet keeps the prefab's Rigidbody and rocket the prefab itself; GunWeapon uses
        // bullet.gameObject, while RPGWeapon passes rocket on as is.
        hero.bullet = bullet("Bullet", yellow, sound("shoot"), 1f, false, 0.2f).rigidbody;
        hero.rocket = bullet("Rocket", red, sound("rocket"), 5f, false, 0.4f);
        // LaserScript sits on the root and the visible Beam is its child; LaserWeapon copies the
        // whole prefab at the shoot point on each shot.
        GameObject beam = prefab(make("LaserBeam", Vector3.zero));
        beam.AddComponent<LaserScript>();
        look<MeshRenderer>(make("Beam", Vector3.zero, beam), blue);
        hero.laser_beam = beam;
        hero.jump_sound = sound("jump");
        hero.walk_sound_1 = sound("step1");
        hero.walk_sound_2 = sound("step2");
        hero.air_sound = sound("air");
        hero.player_hit = sound("player_hit");
        hero.player_die = sound("player_die");
        hero.take_sound = sound("take");
        hero.leave_sound = sound("leave");
        hero.land_sound = sound("land");
        hero.spawn_sound = sound("spawn");
        // Laid out around the HUD camera: ammo 3 to the right, hp 3 to the left, all 4 below
        // centre.
        hero.ammo_label = make("AmmoLabel", new Vector3(1003f, -4f, 1f), hud.gameObject).AddComponent<TextMesh>();
        hero.hp_label = make("HpLabel", new Vector3(997f, -4f, 1f), hud.gameObject).AddComponent<TextMesh>();
        hero.hp_quad = make("HpQuad", new Vector3(998f, -4f, 1f), hud.gameObject);
        // Three icons share one spot; each WeaponBase hides its icon when made, and activate shows
        // it again.
        hero.hud_gun = make("HudGun", new Vector3(1002f, -4f, 1f), hud.gameObject);
        hero.hud_laser = make("HudLaser", new Vector3(1002f, -4f, 1f), hud.gameObject);
        hero.hud_rpg = make("HudRPG", new Vector3(1002f, -4f, 1f), hud.gameObject);
        hero.display_hp = 100f;

        // The main camera looks down at 40 degrees along +z, so Vertical walks +z, Horizontal +x.
        Quaternion view = Quaternion.Euler(40f, 0f, 0f);
        // Euler(40, 0, 0) turns back into (0, 0.64, -0.77), so the camera starts near (0, 11.57,
        // -13.79), 18 units up its line of sight from the origin; CameraScript keeps that offset
        // to the player.
        Camera main = camera("Main Camera", view * Vector3.back * 18f, view, 8f, "MainCamera");
        // MusicScript plays through this AudioSource.
        main.gameObject.AddComponent<AudioSource>();
        main.gameObject.AddComponent<CameraScript>();
        main.gameObject.AddComponent<MusicScript>();

        // The dialogue box, with its two faces of Tim.
        GameObject box_object = make("Dialog", new Vector3(1000f, 3f, 1f), hud.gameObject);
        box_object.AddComponent<Animator>();
        box_object.AddComponent<AudioSource>();
        var dialog = box_object.AddComponent<DialogScript>();
        dialog.text_mesh = make("Text", new Vector3(1000f, 3f, 1f), box_object).AddComponent<TextMesh>();
        dialog.enter_sound = sound("dialog_enter");
        dialog.talk_sound = sound("talk", 0.05f);
        dialog.next_sound = sound("dialog_next");
        dialog.end_sound = sound("dialog_end");
        // Named as the characters of the dialogue lines; TimSweat talks at pitch 1.3 and Tim at
        // the default.
        dialog.characters = new[] {
            new DialogCharacterType { character = "Tim", obj = make("Tim", new Vector3(997f, 3f, 1f), box_object) },
            new DialogCharacterType { character = "TimSweat", obj = make("TimSweat", new Vector3(997f, 3f, 1f), box_object), talk_pitch = 1.3f } };

        // Centre y -1 and height 2 put the top at y = 0; the ground spans x -20 to 20 and z -10 to
        // 150, under both rooms.
        GameObject ground = make("Ground", new Vector3(0f, -1f, 70f));
        ground.layer = 8;
        box(ground, Vector3.zero, new Vector3(40f, 2f, 160f));

        // The first room: a dialogue zone, two crates, a generator and a door on wave 2.
        GameObject zone_object = make("DialogZone", new Vector3(0f, 1.5f, 10f));
        // Across the path at z = 10, from the ground up to y = 3.
        box(zone_object, Vector3.zero, new Vector3(8f, 3f, 2f), true);
        // Placed inactive at the first crate's spot and given to that crate as content, so it
        // stays hidden and its DropScript does not wake until it is activated.
        GameObject hidden = drop("HiddenRocketDrop", new Vector3(-4f, 1f, 14f), WeaponID.RPG, 5, red);
        hidden.SetActive(false);
        var zone = zone_object.AddComponent<DialogZoneScript>();
        zone.dialog = new[] { line("TimSweat", "Crates. Something hums behind them."), line("Tim", "Shoot the crates, then the door.") };
        zone.crates = new[] { crate("Crate", new Vector3(-4f, 1f, 14f), yellow, hidden), crate("Crate", new Vector3(4f, 1f, 14f), yellow, game.laser_drop) };

        // 10 damage, kinematic, moving 10 × 0.02 = 0.2 units each fixed step.
        GameObject bolt = bullet("EnemyBullet", red, sound("enemy_shoot"), 10f, true, 0.3f);
        EnemyScript walker = enemy("Walker", red);
        walker.laser_drop_chance = 0.5f;
        walker.gun_drop_chance = 1f;
        EnemyScript jumper = enemy("Jumper", red);
        jumper.is_jumper = true;
        EnemyScript flyer = enemy("Flyer", red);
        flyer.is_flyer = true;
        flyer.use_los = false;
        flyer.move_speed = 3f;
        flyer.health = 3f;
        EnemyScript shooter = enemy("Shooter", red);
        shooter.is_shooter = true;
        shooter.charge_time = 0.3f;
        shooter.shoot_interval = 1.5f;
        shooter.turn_speed = 180f;
        shooter.bullet = bolt;
        shooter.gun_drop_chance = 1f;
        // Made before the prefab call below, so ShootPoint and Charge are copied with every
        // shooter.
        make("ShootPoint", new Vector3(0f, 0.8f, 0.8f), shooter.gameObject);
        make("Charge", Vector3.zero, shooter.gameObject).AddComponent<ParticleSystem>();
        // Made prefabs only after setup; shooter.bullet points at bolt, which lies outside the
        // shooter's tree, so every copy shares that reference.
        foreach (EnemyScript e in new[] { walker, jumper, flyer, shooter }) prefab(e.gameObject);

        // Wave 0 is two walkers and a jumper, wave 1 a flyer and a shooter; the door's end_wave of
        // 2 is one past the last wave.
        GameObject first = generator("Generator", new Vector3(0f, 0f, 25f),
            new WaveData { wave = 0, enemy = walker.gameObject, count = 2 }, new WaveData { wave = 0, enemy = jumper.gameObject, count = 1 },
            new WaveData { wave = 1, enemy = flyer.gameObject, count = 1 }, new WaveData { wave = 1, enemy = shooter.gameObject, count = 1 });
        first.GetComponent<GeneratorScript>().after_dialog = zone;
        make("GeneratorModel", new Vector3(0f, 0f, 25f), first).AddComponent<Animator>();

        GameObject checkpoint = make("Checkpoint1", new Vector3(0f, 0f, 100f));
        door("Door", new Vector3(0f, 1.5f, 40f), checkpoint.transform, null, 2);

        // The second room: the machine, its wire and pad, a laser enemy, a generator for the empty-handed.
        GameObject machine_object = make("Machine", new Vector3(0f, 2.5f, 120f));
        machine_object.layer = 8;
        // Centre 2.5 up and height 5, so the machine stands on the ground with its particles at
        // its top.
        box(machine_object, Vector3.zero, new Vector3(2f, 5f, 2f));
        make("MachineParticles", new Vector3(0f, 5f, 120f), machine_object).AddComponent<ParticleSystem>();
        var machine = machine_object.AddComponent<MachineScript>();
        GameObject pad = make("Pad", new Vector3(5f, 0.25f, 118f));
        box(pad, Vector3.zero, new Vector3(2f, 0.5f, 2f), true);
        pad.AddComponent<SpringScript>();
        // Inactive, so its SpringScript gets no trigger until it is turned on; the machine holds
        // it in pads.
        pad.SetActive(false);
        machine.pads = new[] { pad };

        GameObject wire = make("Wire", new Vector3(0f, 0f, 110f), null, "Wire");
        GameObject end = make("WireEnd", new Vector3(2f, 0.25f, 110f));
        body(end);
        box(end, Vector3.zero, Vector3.one * 0.5f);
        var rope = wire.AddComponent<RopeScript>();
        // The end starts about 10.4 units from the machine, going from (2, 0.25, 110) to (0, 2.5,
        // 120), against RopeScript's reach of 1.5.
        rope.end_joint = end.rigidbody;
        rope.machine = machine;
        // This door has no next point and an end_wave of -1; it is tied to the machine instead.
        door("ExitDoor", new Vector3(0f, 1.5f, 135f), null, machine, -1);

        // Not tagged "Enemy": it would keep the first room's wave open, and set_next would remove it.
        EnemyScript laser = enemy("LaserEnemy", blue, "Untagged");
        laser.transform.position = new Vector3(-12f, 0f, 125f);
        laser.is_laser = true;
        // A second collider beside the solid one from enemy(): a 10×2×10 trigger around the laser
        // enemy.
        box(laser.gameObject, new Vector3(0f, 1f, 0f), new Vector3(10f, 2f, 10f), true);
        GameObject display = make("LaserDisplay", new Vector3(-12f, 2f, 125f), laser.gameObject);
        look<MeshRenderer>(display, blue);
        display.AddComponent<LaserDisplayScript>();

        GameObject loop = generator("LoopGenerator", new Vector3(12f, 0f, 110f), new WaveData { wave = 0, loop = true, enemy = walker.gameObject, count = 1 });
        loop.GetComponent<GeneratorScript>().on_no_ammo = true;
        drop("GunDropOnFloor", new Vector3(-3f, 0.25f, 105f), WeaponID.Gun, 15, yellow);

        GameObject kill = make("KillZone", new Vector3(-14f, 0.5f, 20f));
        box(kill, Vector3.zero, new Vector3(4f, 1f, 4f), true);
        kill.AddComponent<KillScript>();
        // At x = 40, outside the ground's x range, and scaled tenfold.
        GameObject earth = make("Earth", new Vector3(40f, 20f, 80f));
        earth.transform.localScale = Vector3.one * 10f;
        look<MeshRenderer>(earth, blue);
        earth.AddComponent<EarthScript>();
        make("GUI", Vector3.zero).AddComponent<GUIScript>();
    }
}
