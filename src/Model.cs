/*
 * Moves a skin model onto a holder, at its origin with no extra rotation.
 */
using UnityEngine;

public class Model : MonoBehaviour {
  public void RegisterController(BallHolderController holder) {
    transform.SetParent(holder.transform);
    transform.localPosition = Vector3.zero;
    transform.localRotation = Quaternion.identity;
  }
}
