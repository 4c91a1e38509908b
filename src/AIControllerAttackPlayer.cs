using UnityEngine;

/// <summary>
/// Heads for the human player and stops near it, so the released ball rolls at the player.
/// </summary>
public class AIControllerAttackPlayer : AIControllerRandomWalk {
  const float releaseDistance = 4;

  public override void Update() {
    Vector3 toPlayer = PlayerStateController.Instance.transform.position - character.transform.position;
    toPlayer.y = 0;
    input.Direction = toPlayer.magnitude > releaseDistance ? toPlayer.normalized : Vector3.zero;
  }
}
