/*
 * Moves, grows and resolves collisions of a pooled snowball. While HolderAnchor is set, the ball
 * snaps to that anchor each physics step; a non-zero AccelDirection then pushes it by speed and
 * grows Size with the distance moved, and the visual model is rotated to match. Ball-to-ball hits
 * compare sizes, hits on players push the player and credit the owner, and leaving the field or
 * losing a clash crashes the ball back into the pool.
 */
using UnityEngine;
using UniRx;

public class SnowBall : MonoBehaviour {
  [SerializeField]
  Transform mainCamera;

  [SerializeField]
  Transform modelTransform;

  [SerializeField]
  float speed = 0.28f;

  Vector3 prevPos;

  public float SizeUpRatio { get; set; }
  public Vector3 AccelDirection { get; set; }
  public float Size { get; set; }
  public Transform HolderAnchor = null;

  bool isInited = false;

  public BallHolderController owner { get; private set; }

  Rigidbody rigid;

  /// <summary>
  /// OnEnable runs on each pool reuse and resets motion; isInited guards the Title subscription so
  /// repeated enables don't add more handlers.
  /// </summary>
  void OnEnable() {
    if(!isInited) {
      isInited = true;
      StateManager.Title.OnStart.Subscribe(_ => {
        if(gameObject.activeSelf) {
          // Any ball still active when the title starts goes back to the pool.
          PoolManager.Instance.snowballPool.Return(this);
        }
      });
    }
    prevPos = transform.position;

    if(rigid == null) {
      rigid = GetComponent<Rigidbody>();
    }

    AccelDirection = Vector3.zero;
    rigid.velocity = Vector3.zero;
    rigid.angularVelocity = Vector3.zero;
    transform.rotation = Quaternion.identity;
  }

  void FixedUpdate() {
    UpdateRolling();
    RollModel();
  }

  public void Init(BallHolderController owner, Transform anchor, float size) {
    this.owner = owner;
    Move(anchor);
    // prevPos is set to the anchor so the first RollModel doesn't see a jump from the old pooled
    // position.
    prevPos = anchor.position;
    Size = size;
    transform.localScale = Vector3.one * size;
    HolderAnchor = anchor;
  }

  void OnCollisionEnter(Collision collision) {
    if(collision.gameObject.CompareTag("SnowBall")) {
      OnHitSnowBall(collision.gameObject.GetComponent<SnowBall>(), collision);
    } else if(collision.gameObject.CompareTag("Player")) {
      OnHitPlayer(Size, collision.gameObject);
    }
  }

  void OnTriggerEnter(Collider other) {
    if(other.gameObject.CompareTag("DeadArea")) {
      OnExitField();
    }
  }

  public void Move(Transform holder) {
    transform.position = holder.position;
    transform.rotation = holder.rotation;
  }

  void UpdateRolling() {
    // prevPos is captured before moving so RollModel measures this step's displacement.
    prevPos = transform.position;
    if(HolderAnchor != null) {
      Move(HolderAnchor);
    }
    if(AccelDirection.magnitude <= 0) {
      return;
    }

    // The step is per physics tick and not scaled by deltaTime.
    Vector3 nextPos = transform.position + AccelDirection * speed;

    Vector3 delta = nextPos - transform.position;
    transform.position = nextPos;
    UpdateSize(delta.magnitude);
  }

  public void UpdateSize(float distance) {
    // Growth falls as the ball gets bigger: with SizeUpRatio 1 and distance 0.28, a size 0.9 ball
    // grows by 0.28 / 1.0 = 0.28; the 0.1 keeps the divisor above zero at size 0.
    Size += SizeUpRatio * distance / (Size + 0.1f);
    transform.localScale = new Vector3(Size, Size, Size);
  }

  void RollModel() {
    Vector3 delta = transform.position - prevPos;
    Vector3 rotAxis = Vector3.Cross(Vector3.up, delta.normalized);
    // The angle is inversely proportional to Size, so bigger balls spin slower over the same
    // distance; a zero delta gives a zero axis and zero angle.
    modelTransform.Rotate(rotAxis, delta.magnitude * 140 / Size, Space.World);
  }

  void OnHitSnowBall(SnowBall otherBall, Collision collision) {
    if(SettingManager.Instance.EnableSnowballBounce) {
      const float sizeThreshould = 1.5f;
      // With bouncing on, a ball over 1.5 times bigger wins: 3.0 against 1.8 is a ratio of 1.67,
      // so the smaller crashes and the bigger is untouched; closer sizes bounce.
      if(otherBall.Size / Size > sizeThreshould) {
        AttackedDirectlyBySnowball();
      } else if(Size / otherBall.Size > sizeThreshould) {
        return;
      } else {
        Bound(collision);
      }
    } else {
      const float epsilon = 0.2f;
      // Without bouncing, only a ball more than 0.2 larger survives; near-equal sizes crash this
      // ball, so equal balls destroy each other.
      if(Size - otherBall.Size < - epsilon) {
        AttackedDirectlyBySnowball();
      } else if(Size - otherBall.Size > epsilon) {
        return;
      } else {
        AttackedDirectlyBySnowball();
      }
    }

  }

  void OnHitPlayer(float size, GameObject player) {
    // With no player object or no owner there is nobody to credit, so the ball just crashes.
    if(player == null || owner == null) {
      Crash();
      return;
    }
    // A ball never hits its own holder.
    if(player.Equals(owner.gameObject)) {
      return;
    }

    Vector3 dir = player.transform.position - (transform.position + transform.forward * 0.5f);
    dir = dir.normalized;
    // The upward part becomes 0.7 times the horizontal length: a horizontal direction (1, 0, 0)
    // becomes (750, 525, 0), then (1500, 1050, 0) with size 1.
    dir.y = Mathf.Abs(dir.x) + Mathf.Abs(dir.z);
    dir.y *= 0.7f;
    dir *= 750;
    Vector3 acceleration = (1 + size) * dir;

    player.GetComponent<BallHolderController>().OnHitBySnowBall(acceleration, Size, owner);
    owner.HitSnowballToEnemy();

    Crash();
  }

  void OnExitField() {
    Crash();
  }

  public void AttackedDirectlyBySnowball() {
    if(owner != null) {
      owner.OnDestroyOwnsBall(this);
    }
    Crash();
  }

  public void Crash() {
    ParticleForPool ins = PoolManager.Instance.crashEffectPool.Rent();
    // The effect is placed one unit toward the camera from the model so it draws in front.
    ins.transform.position = transform.GetChild(0).position - mainCamera.forward;
    ins.transform.localScale = transform.localScale * 0.3f;
    ins.Play(0.7f, PoolManager.Instance.crashEffectPool);

    PoolManager.Instance.snowballPool.Return(this);
    if(owner != null) {
      owner.OnDestroyOwnsBall(this);
    }
    // Cleared after the owner is notified so a reused ball starts unowned.
    owner = null;

  }

  public void Bound(Collision collision) {
    // The bounce direction is the reverse of the relative velocity, flattened, then given a fixed
    // upward part of 1.3 before scaling by 400.
    Vector3 dir = -collision.relativeVelocity;
    dir.y = 0;
    dir = dir.normalized;

    dir.y = 1.3f;

    rigid.AddForce(dir * 400, ForceMode.Acceleration);
    // A nearly still ball first takes the bounce direction, so Reflect has a direction to mirror.
    if(AccelDirection.magnitude < 0.1f) {
      AccelDirection = dir;
    }
    rigid.useGravity = true;
    AccelDirection = Vector3.Reflect(AccelDirection, collision.contacts[0].normal);
    if(owner != null) {
      owner.OnDestroyOwnsBall(this);
    }
    // Dropping the anchor stops UpdateRolling from snapping the ball back to its holder.
    HolderAnchor = null;

    ParticleForPool ins = PoolManager.Instance.crashEffectPool.Rent();
    ins.transform.position = transform.GetChild(0).position - mainCamera.forward * transform.localScale.x;
    ins.transform.localScale = transform.localScale * 0.3f;
    ins.Play(0.7f, PoolManager.Instance.crashEffectPool);

  }
}
