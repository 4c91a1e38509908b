using UnityEngine;

/// <summary>
/// Every few seconds heads a new random way on the ground, or stops, which releases the ball.
/// </summary>
public class AIControllerRandomWalk {
  protected AIInputWrapper input;
  protected BallHolderController character;
  float nextChange;

  public void Init(AIInputWrapper input, BallHolderController character, int layerMask) {
    this.input = input;
    this.character = character;
  }

  public virtual void Update() {
    if(Time.time < nextChange) {
      return;
    }
    nextChange = Time.time + Random.Range(1f, 3f);
    float angle = Random.Range(0f, 2 * Mathf.PI);
    input.Direction = Random.Range(0, 4) == 0 ? Vector3.zero : new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
  }
}
