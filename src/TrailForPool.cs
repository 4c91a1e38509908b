/*
 * Pooled trail that follows an anchor until CastOffTrail detaches it, then returns itself to its
 * pool once the given delay has passed. State events also reset it: trail time goes to 5 when the
 * game starts, and to 0 with a return to the pool when the result ends.
 */
using UnityEngine;
using UniRx;

[RequireComponent(typeof(TrailRenderer))]
public class TrailForPool : MonoBehaviour {
  
  ComponentPool<TrailForPool> pool;
  TrailRenderer trail;

  Transform target;

  /// <summary>
  /// lifetime counts seconds since Init or CastOffTrail, and deleteTime is the limit that triggers
  /// the return.
  /// </summary>
  float lifetime, deleteTime;

  bool isFirstStart = true;

  public float startWidth {
    set {
      trail.startWidth = value;
    }
    get {
      return trail.startWidth;
    }
  }

  public float time {
    set {
      trail.time = value;
    }
    get {
      return trail.time;
    }
  }

  void OnEnable() {
    // Subscriptions are made only on the first enable, so pool reuse doesn't stack handlers.
    if(!isFirstStart) {
      return;
    }
    isFirstStart = false;

    trail = GetComponent<TrailRenderer>();
    StateManager.Result.OnEnd.Subscribe(_ => {
      trail.time = 0;
      pool?.Return(this);
    });
    StateManager.Game.OnStart.Subscribe(_ => {
      trail.time = 5;
    });
  }

  void Update() {
    // Checked before time is added, so the return happens on the frame after the limit is passed;
    // pool stays null until Init.
    if(lifetime > deleteTime) {
      trail.time = 0;
      pool?.Return(this);
    }
    lifetime += Time.deltaTime;

    if(target != null) {
      transform.position = target.transform.position;
    }
  }

  public void Init(float lifetime, Transform anchor, ComponentPool<TrailForPool> pool) {
    if(trail == null) {
      trail = GetComponent<TrailRenderer>();
    }
    // A huge delete time keeps an attached trail alive until CastOffTrail sets a real one.
    deleteTime = 100000000;
    trail.time = lifetime;
    this.lifetime = 0;
    this.pool = pool;
    target = anchor;
  }

  public void CastOffTrail(float deletetime) {
    target = null;
    deleteTime = deletetime;
    lifetime = 0;
  }
}
