/*
 * Holds the AI input at zero, so its holder never moves.
 */
using UnityEngine;

public class AIControllerStay : AIControllerRandomWalk {
  public override void Update() {
    input.Direction = Vector3.zero;
  }
}
