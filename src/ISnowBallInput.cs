/*
 * Base for input sources; subclasses set Direction, which holders read each physics step.
 */
using UnityEngine;

public abstract class ISnowBallInput : MonoBehaviour {
  public Vector3 Direction { get; protected set; }
}
