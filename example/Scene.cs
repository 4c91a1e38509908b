/*
 * Builds the game's object tree in code and fills private serialized fields by reflection, then
 * runs frames and produces the contacts a physics engine would. Load must run first: it clears
 * Host and creates the managers, UI, player, and inactive templates for the snowball, effects,
 * rival, guide and skins, which pools and Instantiate copy. Frame snapshots positions, runs one
 * Host frame, then treats snowballs and holders as spheres. It sends OnCollisionEnter only on the
 * first frame a pair overlaps, and sends OnTriggerEnter with the dead area once each time a body
 * leaves the circular field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Snowballio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the scene as Unity would load it, runs frames and reports contacts.
/// </summary>
public static class Scene {
  /// <summary>
  /// Measured in x and z from the origin; height is ignored.
  /// </summary>
  public const float FieldRadius = 10;
  static Collider deadArea;
  /// <summary>
  /// Ordered pairs overlapping on the previous frame, so a contact message goes out only when an
  /// overlap begins.
  /// </summary>
  static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();
  /// <summary>
  /// Bodies already reported as off the field; a body is removed again once it is back inside.
  /// </summary>
  static HashSet<GameObject> outside = new HashSet<GameObject>();
  /// <summary>
  /// Positions taken just before the current frame ran, read by Velocity.
  /// </summary>
  static Dictionary<GameObject, Vector3> lastPositions = new Dictionary<GameObject, Vector3>();

  static GameObject Make(string name, GameObject parent = null, bool active = true) {
    var g = new GameObject(name);
    g.transform.SetParent(parent?.transform);
    g.SetActive(active);
    return g;
  }

  static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new() {
    return Make(name, parent, active).AddComponent<T>();
  }

  /// <summary>
  /// Takes alternating name and value pairs; a name must be a field of the target's own type, since
  /// private fields of base classes are not found this way.
  /// </summary>
  static void Set(object target, params object[] fieldsAndValues) {
    for(int i = 0; i < fieldsAndValues.Length; i += 2) {
      target.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fieldsAndValues[i + 1]);
    }
  }

  /// <summary>
  /// Tags the object Player, gives it a kinematic Rigidbody so Host never moves it by velocity, and
  /// adds an Anchor child one unit ahead for its ball.
  /// </summary>
  static BallHolderController Holder(GameObject g) {
    g.tag = "Player";
    g.AddComponent<Rigidbody>().isKinematic = true;
    var holder = g.AddComponent<BallHolderController>();
    Transform anchor = Make("Anchor", g).transform;
    anchor.localPosition = Vector3.forward;
    Set(holder, "anchor", anchor);
    return holder;
  }

  public static void Load() {
    Host.Clear();
    Add<StateManager>("StateManager");
    var camera = Add<Camera>("Camera");
    camera.transform.position = new Vector3(0, 20, 0);
    camera.transform.rotation = Quaternion.Euler(90, 0, 0);
    // Passed as the trigger argument when a body leaves the field; BallHolderController checks its
    // tag.
    deadArea = Add<Collider>("DeadArea");
    deadArea.gameObject.tag = "DeadArea";

    var canvas = Make("ClickObject");
    var click = canvas.AddComponent<ClickObject>();
    click.LianXi = Make("LianXi", canvas);
    click.RouletteSet = Make("RouletteSet", canvas, false);
    click.AddText = Add<Text>("AddText", canvas, false).gameObject;
    click.ResText = Add<Text>("ResText", canvas, false).gameObject;
    click.Resoult = Make("Resoult", canvas);
    click.OppoMoreGame = Make("OppoMoreGame", canvas);

    var player = Make("Player");
    player.AddComponent<PlayerInput>();
    var holder = Holder(player);
    player.AddComponent<PlayerStateController>();

    var title = Add<TitleUI>("TitleUI", canvas);
    title.VideoBtn = Make("VideoBtn", canvas);
    title.LifeCount = Make("LifeCount", canvas);
    Add<Text>("Text", title.LifeCount);
    title.settingBtn = Add<Image>("settingBtn", canvas).gameObject;
    title.icon = new[] { new Sprite(), new Sprite() };
    Set(title, "Player", holder, "PlayerNameField", Add<InputField>("PlayerNameField", canvas), "Blind", Add<Image>("Blind", canvas),
      "TitleScene", Make("TitleScene"), "hasNewSkinIcon", Make("hasNewSkinIcon", canvas),
      "PreviousRewardButton", Add<Button>("PreviousRewardButton", canvas), "ExtendLifeViewer", Make("ExtendLifeViewer", canvas));

    Add<AudioSource>("Music");
    Add<ScoreManager>("ScoreManager");
    Add<SettingManager>("SettingManager");
    Add<ExamplequeryGameDate>("ExamplequeryGameDate");
    Add<Debugger>("Debugger");

    // Left inactive so the template itself never runs; pooled copies start inactive too and wake
    // when Rent activates them.
    var ball = Add<Rigidbody>("SnowBall", null, false).gameObject;
    ball.tag = "SnowBall";
    Set(ball.AddComponent<SnowBall>(), "mainCamera", camera.transform, "modelTransform", Make("Model", ball).transform);
    var effect = Make("CrashEffect", null, false);
    effect.AddComponent<ParticleSystem>();
    var trail = Make("Trail", null, false);
    trail.AddComponent<TrailRenderer>();
    Set(Add<PoolManager>("PoolManager"), "snowball", ball.GetComponent<SnowBall>(),
      "crashEffect", effect.AddComponent<ParticleForPool>(), "trail", trail.AddComponent<TrailForPool>());

    // Inactive like the other templates; GameRuleController activates its copies when matching
    // starts.
    var rival = Holder(Make("Rival", null, false));
    rival.gameObject.AddComponent<AIInputWrapper>();
    var guide = Add<DirectionGuide>("DirectionGuide", canvas, false);
    guide.camera = camera;
    Set(guide, "nameText", guide.gameObject.AddComponent<Text>());
    Set(Add<GameRuleController>("GameRuleController"), "rivalTemplate", rival, "guideTemplate", guide);

    Set(Add<SkinUI>("SkinUI", canvas), "panel", Make("panel", canvas, false),
      "skins", new[] { Add<Model>("Skin0", null, false), Add<Model>("Skin1", null, false) });
  }

  public static void Frame() {
    // Taken before Host.Frame, so Velocity divides one frame's movement by fixedDeltaTime.
    lastPositions = Host.objects.ToDictionary(g => g, g => g.transform.position);
    Host.Frame();
    List<SnowBall> balls = Host.All<SnowBall>().ToList();
    List<BallHolderController> holders = Host.All<BallHolderController>().ToList();
    var now = new HashSet<(GameObject, GameObject)>();
    foreach(SnowBall ball in balls) {
      foreach(BallHolderController holder in holders) {
        // The ball's owner is skipped; holders count as radius 0.5, so a ball of Size 1 touches a
        // holder closer than 1.
        if(holder != ball.owner) Touch(ball.gameObject, ball.Size / 2, holder.gameObject, 0.5f, now);
      }
      foreach(SnowBall other in balls) {
        // Both orders of a pair are visited, so each ball receives its own message.
        if(other != ball) Touch(ball.gameObject, ball.Size / 2, other.gameObject, other.Size / 2, now);
      }
    }
    // A pair that separates and later overlaps again is reported afresh.
    touching = now;
    foreach(GameObject body in balls.Select(b => b.gameObject).Concat(holders.Select(h => h.gameObject))) {
      // Add fails for a body already recorded, so one exit sends one message; if the handler puts
      // the body back inside, the next line clears it at once.
      if(!OnField(body) && outside.Add(body) && body.activeSelf) body.SendMessage("OnTriggerEnter", deadArea);
      if(OnField(body)) outside.Remove(body);
    }
  }

  static bool OnField(GameObject g) {
    Vector3 p = g.transform.position;
    // On the boundary counts as on the field: (6, 3, 8) gives exactly 10.
    return Mathf.Sqrt(p.x * p.x + p.z * p.z) <= FieldRadius;
  }

  static void Touch(GameObject a, float ra, GameObject b, float rb, HashSet<(GameObject, GameObject)> now) {
    Vector3 d = a.transform.position - b.transform.position;
    // Spheres exactly touching, at a distance of ra + rb, are not a contact.
    if(d.magnitude >= ra + rb) return;
    now.Add((a, b));
    // The pair was already added to now, so a continuing overlap stays silent on later frames.
    if(touching.Contains((a, b)) || !a.activeSelf) return;
    // The normal points from b towards a, and relativeVelocity is a's velocity minus b's.
    a.SendMessage("OnCollisionEnter", new Collision {
      gameObject = b,
      relativeVelocity = Velocity(a) - Velocity(b),
      contacts = new[] { new ContactPoint { normal = d.normalized } }
    });
  }

  static Vector3 Velocity(GameObject g) {
    // Objects made during the frame have no snapshot and count as still; moving 0.1 along x in one
    // frame gives 0.1 / 0.02 = 5.
    return lastPositions.TryGetValue(g, out Vector3 p) ? (g.transform.position - p) / Time.fixedDeltaTime : Vector3.zero;
  }

  public static void Wait(float seconds, Action afterFrame = null) {
    // The tolerance absorbs float error in the summed steps, so wait 1 runs 50 frames of 0.02;
    // wait 0 runs none.
    for(float t = 0; t < seconds - 1e-4f && !Application.hasQuit; t += Time.deltaTime) {
      Frame();
      afterFrame?.Invoke();
    }
  }
}
