/*
 * Moves a character each physics step along the Direction from its ISnowBallInput and steers a
 * snowball held at its anchor; stopping after moving lets the ball go. When no ball is held, a
 * ball and a trail are rented from PoolManager's pools, and the trail is cast off when the ball is
 * released or reported destroyed. A trigger with a DeadArea-tagged collider spends a life and
 * restores the pose saved in Start, or marks the holder dead and raises OnDead when no lives are
 * left. _FixedUpdate is not a Unity message; GameRuleController calls it for rivals.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BallHolderController : MonoBehaviour {
  [SerializeField] Transform anchor;
  [SerializeField] float speed = 5;
  [SerializeField] float ballSize = 0.5f;
  [SerializeField] float sizeUpRatio = 0.1f;
  [SerializeField] float trailTime = 5;
  [SerializeField] float trailDeleteTime = 1;

  public string PlayerName;
  public int Rank;
  public int LifeCount;
  public bool isDead;

  public event Action<Vector3> OnJumping;
  public event Action OnHitSnowballToPlayer;
  public event Action OnHitSnowballToSnowball;
  public event Action OnDead;

  SnowBall ball;
  TrailForPool trail;
  bool moving;
  Vector3 startPosition;
  Quaternion startRotation;

  void Start() {
    startPosition = transform.position;
    startRotation = transform.rotation;
  }

  /// <summary>
  /// Restores the pose saved in Start and clears velocity and isDead; the held ball is left as it
  /// is.
  /// </summary>
  public void initAttitude() {
    transform.position = startPosition;
    transform.rotation = startRotation;
    Rigidbody rigid = GetComponent<Rigidbody>();
    rigid.velocity = Vector3.zero;
    rigid.angularVelocity = Vector3.zero;
    isDead = false;
  }

  public void SetSnowBall() {
    ball = PoolManager.Instance.snowballPool.Rent();
    ball.SizeUpRatio = sizeUpRatio;
    ball.Init(this, anchor, ballSize);
    trail = PoolManager.Instance.trailPool.Rent();
    trail.Init(trailTime, ball.transform, PoolManager.Instance.trailPool);
  }

  public void _FixedUpdate() {
    if(ball == null) {
      SetSnowBall();
    }
    // Read every step; a zero vector counts as standing still.
    Vector3 direction = GetComponent<ISnowBallInput>().Direction;
    if(direction.magnitude > 0) {
      moving = true;
      transform.rotation = Quaternion.LookRotation(direction);
      transform.position += direction * speed * Time.fixedDeltaTime;
      ball.AccelDirection = direction;
    } else if(moving) {
      // Stopping releases the ball, which rolls on the way it was pushed.
      moving = false;
      // The released ball keeps the last AccelDirection it was given, and the next step rents a
      // fresh ball.
      ball.HolderAnchor = null;
      ball = null;
      CastOffTrail();
    }
  }

  void CastOffTrail() {
    trail?.CastOffTrail(trailDeleteTime);
    trail = null;
  }

  public void OnHitBySnowBall(Vector3 acceleration, float size, BallHolderController attacker) {
    GetComponent<Rigidbody>().AddForce(acceleration);
    OnJumping?.Invoke(acceleration);
  }

  public void HitSnowballToEnemy() {
    OnHitSnowballToPlayer?.Invoke();
  }

  /// <summary>
  /// Balls already released are ignored, so only the held ball's loss raises the event.
  /// </summary>
  public void OnDestroyOwnsBall(SnowBall destroyed) {
    if(destroyed != ball) {
      return;
    }
    ball = null;
    CastOffTrail();
    OnHitSnowballToSnowball?.Invoke();
  }

  void OnTriggerEnter(Collider other) {
    if(!other.gameObject.CompareTag("DeadArea")) {
      return;
    }
    // With LifeCount 2 the holder drops to 1 and is reset; at 0 it dies instead. The stored Life
    // pref falls by one on each reset.
    if(LifeCount > 0) {
      LifeCount--;
      PlayerPrefs.SetInt("Life", PlayerPrefs.GetInt("Life") - 1);
      initAttitude();
    } else {
      isDead = true;
      OnDead?.Invoke();
    }
  }
}
