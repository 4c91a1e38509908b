/*
 * Drives an AI-controlled character by holding one AI controller, chosen at Start, and forwarding
 * every Update to it; the controller is initialised with this input, the character's
 * BallHolderController and the field layer mask.
 */
using UnityEngine;

public class AIInputWrapper : ISnowBallInput {
  public enum AiType {
    Random = 0,
    Stay = 1,
    RandomWalk = 2,
    AttackPlayer = 3,
  }

  int layerMask;
  AIControllerRandomWalk ai;

  BallHolderController character;

  public new Vector3 Direction {
    get {
      return base.Direction;
    }
    set {
      base.Direction = value;
    }
  }

  void Start() {
    character = GetComponent<BallHolderController>();
    layerMask = LayerMask.GetMask("FieldCollider");

    ChangeAI(AiType.Random);
  }

  void Update() {
    ai.Update();
  }
  
  public void ChangeAI(AiType type = AiType.Random) {
    if(type == AiType.Random) {
      // Integer Random.Range excludes its upper bound, so Range(2, 4) yields RandomWalk (2) or
      // AttackPlayer (3); Stay is never picked at random.
      type = (AiType)Random.Range((int)AiType.RandomWalk, (int)AiType.AttackPlayer + 1);
    }
    switch(type) {
    case AiType.RandomWalk:
      ai = new AIControllerRandomWalk();
      break;
    case AiType.AttackPlayer:
      ai = new AIControllerAttackPlayer();
      break;
    case AiType.Stay:
      ai = new AIControllerStay();
      break;
    }
    ai.Init(this, character, layerMask);
  }
}
