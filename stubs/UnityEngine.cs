// Stands in for the Unity engine: objects, components, maths and a frame loop (Host); no physics solver or renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    public string name;
    internal bool destroyed;
    static bool Dead(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => (object)a == b || Dead(a) && b is null || Dead(b) && a is null;
    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Destroys at once and removes the object from the scene, whereas Unity waits until the end of
    /// the current frame.
    /// </summary>
    public static void Destroy(GameObject g) {
      g.transform.SetParent(null);
      g.Destroy();
    }

    public static T Instantiate<T>(T original) where T : Object {
      GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
      var map = new Dictionary<object, object>();
      Clone(root, map);
      foreach(object copy in map.Values) {
        if(copy is MonoBehaviour b) b.awoken = b.started = false;
        for(Type t = copy.GetType(); t != typeof(object); t = t.BaseType) {
          foreach(FieldInfo f in t.GetFields(Members)) {
            object v = f.GetValue(copy);
            if(v is IList list && !(v is Array)) {
              var mapped = (IList)Activator.CreateInstance(v.GetType());
              foreach(object x in list) mapped.Add(x != null && map.TryGetValue(x, out object y) ? y : x);
              f.SetValue(copy, mapped);
            } else if(v is Object && map.TryGetValue(v, out object n)) {
              f.SetValue(copy, n);
            }
          }
        }
      }
      var rootCopy = (GameObject)map[root];
      rootCopy.transform.SetParent(null);
      if(rootCopy.activeSelf) rootCopy.Changed(true);
      return (T)map[original];
    }

    static void Clone(GameObject g, Dictionary<object, object> map) {
      map[g] = g.MemberwiseClone();
      Host.objects.Add((GameObject)map[g]);
      foreach(Component c in g.components) map[c] = c.MemberwiseClone();
      foreach(Transform child in g.transform.children) Clone(child.gameObject, map);
    }

    public static T FindObjectOfType<T>() where T : Object => Host.All<T>().FirstOrDefault();
  }

  public class GameObject : Object {
    public string tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;
    internal List<Component> components = new List<Component>();

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      Host.objects.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Awake and OnEnable do not run here until the next Host.Frame, whereas Unity calls them at
    /// once for an active object.
    /// </summary>
    public T AddComponent<T>() where T : Component, new() {
      var c = new T { gameObject = this };
      components.Add(c);
      return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public bool CompareTag(string t) => tag == t;
    public static GameObject Find(string n) => Host.objects.FirstOrDefault(g => g.name == n && g.activeInHierarchy);

    public void SetActive(bool value) {
      if(activeSelf == value) return;
      bool was = activeInHierarchy;
      activeSelf = value;
      if(was != activeInHierarchy) Changed(value);
    }

    internal void Changed(bool on) {
      foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
        if(on) {
          if(!b.awoken) {
            b.awoken = true;
            b.Send("Awake");
          }
          b.Send("OnEnable");
        } else if(b.awoken) {
          b.Send("OnDisable");
        }
      }
      foreach(Transform t in transform.children.ToList()) if(t.gameObject.activeSelf) t.gameObject.Changed(on);
    }

    /// <summary>
    /// Sends whether or not the object is active and stays silent when nothing has the method,
    /// whereas Unity skips inactive objects and by default logs an error.
    /// </summary>
    public void SendMessage(string method, object value = null) {
      foreach(MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Send(method, value);
    }

    internal void Destroy() {
      if(activeInHierarchy) Changed(false);
      foreach(Transform t in transform.children.ToList()) t.gameObject.Destroy();
      destroyed = true;
      components.ForEach(c => c.destroyed = true);
      Host.objects.Remove(this);
    }
  }

  public class Component : Object {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
  }

  public class Behaviour : Component {}

  public class MonoBehaviour : Behaviour {
    internal bool awoken, started;
    internal bool Live => !destroyed && gameObject.activeInHierarchy;

    internal void Send(string method, object value = null) {
      for(Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
        MethodInfo m = t.GetMethod(method, Members);
        if(m != null) {
          ParameterInfo[] p = m.GetParameters();
          m.Invoke(this, p.Length == 0 ? null : new[] { Convert.ChangeType(value, p[0].ParameterType) });
          return;
        }
      }
    }

    public void InvokeRepeating(string method, float time, float repeatRate) {
      Host.repeats.Add(new Host.Repeat { target = this, method = method, next = Time.time + time, rate = repeatRate });
    }
  }

  public static class Host {
    internal class Repeat {
      public MonoBehaviour target;
      public string method;
      public float next, rate;
    }
    public static List<GameObject> objects = new List<GameObject>();
    internal static List<Repeat> repeats = new List<Repeat>();

    public static IEnumerable<T> All<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();

    public static void Frame() {
      List<MonoBehaviour> all = objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
      foreach(MonoBehaviour b in all.Where(b => b.Live && !b.awoken)) {
        b.awoken = true;
        b.Send("Awake");
        if(b.Live) b.Send("OnEnable");
      }
      foreach(MonoBehaviour b in all.Where(b => b.Live && !b.started)) {
        b.started = true;
        b.Send("Start");
      }
      foreach(MonoBehaviour b in all.Where(b => b.Live)) b.Send("FixedUpdate");
      // Only moves bodies by their velocity: no gravity, whatever useGravity says, no collisions
      // and no drag.
      foreach(Rigidbody r in All<Rigidbody>().Where(r => !r.isKinematic)) r.transform.position += r.velocity * Time.fixedDeltaTime;
      foreach(MonoBehaviour b in all.Where(b => b.Live)) b.Send("Update");
      foreach(Repeat r in repeats.Where(r => Time.time >= r.next).ToList()) {
        r.next += r.rate;
        if(!r.target.destroyed) r.target.Send(r.method);
      }
      Time.time += Time.deltaTime;
      Input.key = KeyCode.None;
    }

    public static void Clear() {
      foreach(GameObject g in objects.Where(g => g.transform.parent == null).ToList()) Object.Destroy(g);
      repeats.Clear();
      PlayerPrefs.DeleteAll();
      Time.time = 0;
      Application.hasQuit = false;
      Input.held = false;
    }
  }

  public class Transform : Component {
    Transform parentTransform;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent => parentTransform;
    public int childCount => children.Count;
    public Transform GetChild(int i) => children[i];
    public Transform Find(string n) => children.Find(c => c.gameObject.name == n);
    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 position {
      // Ignores localScale, which Unity applies when converting between local and world position.
      get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
      set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation {
      get => parent == null ? localRotation : parent.rotation * localRotation;
      set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public void SetParent(Transform p) {
      Vector3 pos = position;
      Quaternion rot = rotation;
      parent?.children.Remove(this);
      parentTransform = p;
      p?.children.Add(this);
      position = pos;
      rotation = rot;
    }

    public void Rotate(Vector3 axis, float angle, Space relativeTo) {
      rotation = Quaternion.AngleAxis(angle, axis) * rotation;
    }
  }

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => Mathf.Sqrt(Dot(this, this));
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Reflect(Vector3 d, Vector3 n) => d - 2 * Dot(d, n) * n;
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      Vector3 n = axis.normalized * Mathf.Sin(angle * Mathf.Deg2Rad / 2);
      return axis.magnitude == 0 ? identity : new Quaternion(n.x, n.y, n.z, Mathf.Cos(angle * Mathf.Deg2Rad / 2));
    }

    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);

    public static Quaternion LookRotation(Vector3 f) {
      return Euler(-Mathf.Atan2(f.y, Mathf.Sqrt(f.x * f.x + f.z * f.z)) * Mathf.Rad2Deg, Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
      a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      return v + 2 * q.w * Vector3.Cross(u, v) + 2 * Vector3.Cross(u, Vector3.Cross(u, v));
    }
  }

  public static class Mathf {
    public const float PI = MathF.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Abs(float f) => MathF.Abs(f);
    public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
  }

  public static class Random {
    static System.Random random = new System.Random();
    public static int Range(int min, int max) => random.Next(min, max);
    /// <summary>
    /// The upper bound is never returned here, while Unity's float Range can return max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public class Sprite : Object {}

  public class Rigidbody : Component {
    public bool isKinematic, useGravity;
    public Vector3 velocity, angularVelocity;
    /// <summary>
    /// Ignores mode and mass; this matches Unity only for a body of mass 1 with Force or
    /// Acceleration.
    /// </summary>
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += force * Time.fixedDeltaTime;
  }

  public class Collider : Component {}

  public struct ContactPoint {
    public Vector3 normal;
  }

  public class Collision {
    public GameObject gameObject;
    public Vector3 relativeVelocity;
    public ContactPoint[] contacts;
  }

  public class Camera : Component {
    /// <summary>
    /// A fixed top-down mapping, 40 pixels per world unit around screen centre, ignoring the
    /// camera's rotation and projection.
    /// </summary>
    public Vector3 WorldToScreenPoint(Vector3 p) {
      Vector3 d = (p - transform.position) * 40;
      return new Vector3(Screen.width / 2f + d.x, Screen.height / 2f + d.z, -d.y);
    }
  }

  public static class RectTransformUtility {
    public static Vector2 WorldToScreenPoint(Camera cam, Vector3 p) => cam.WorldToScreenPoint(p);
  }

  public static class Screen {
    public static int width = 720, height = 1280;
  }

  public static class Time {
    /// <summary>
    /// deltaTime never changes and time moves only in Host.Frame, whereas Unity's deltaTime varies
    /// from frame to frame.
    /// </summary>
    public static float time, deltaTime = 0.02f, fixedDeltaTime = 0.02f;
  }

  public static class Input {
    public static KeyCode key;
    public static bool held;
    public static Vector3 mousePosition;
    public static bool GetKeyDown(KeyCode k) => key == k;
    /// <summary>
    /// Ignores which button is asked for.
    /// </summary>
    public static bool GetMouseButton(int button) => held;
  }

  public static class Application {
    public static bool hasQuit;
    /// <summary>
    /// Only sets a flag, whereas a Unity player closes.
    /// </summary>
    public static void Quit() => hasQuit = true;
  }

  public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
  }

  /// <summary>
  /// Values live only in memory, whereas Unity saves them to disk.
  /// </summary>
  public static class PlayerPrefs {
    static Dictionary<string, object> values = new Dictionary<string, object>();
    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) ? (int)v : defaultValue;
    public static void SetInt(string key, int value) => values[key] = value;
    public static string GetString(string key) => values.TryGetValue(key, out object v) ? (string)v : "";
    public static void SetString(string key, string value) => values[key] = value;
    public static void DeleteAll() => values.Clear();
  }

  public static class LayerMask {
    static List<string> layers = new List<string>();

    /// <summary>
    /// Bits follow the order names are first asked for, not the project's layer list, so unknown
    /// names still get a bit.
    /// </summary>
    public static int GetMask(params string[] names) => names.Distinct().Sum(n => {
      if(!layers.Contains(n)) layers.Add(n);
      return 1 << layers.IndexOf(n);
    });
  }

  public class TrailRenderer : Component {
    public float time, startWidth;
  }

  public class AudioSource : Component {
    public float volume = 1;
  }

  public class ParticleSystem : Component {
    public bool isPlaying;
    public void Play() => isPlaying = true;
  }

  public class SerializeField : Attribute {}

  public class RequireComponent : Attribute {
    /// <summary>
    /// Does nothing, whereas Unity adds the required component along with this one.
    /// </summary>
    public RequireComponent(Type type) {}
  }

  public enum KeyCode { None, Escape }
  public enum Space { World }
  public enum ForceMode { Force, Acceleration }
}
