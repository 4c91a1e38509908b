/*
 * Places a screen-space marker that points toward a player who is off screen: Init binds the
 * player and labels the marker with an arrow and the player's name in the given colour, and the
 * marker only moves when UpdatePosition is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class DirectionGuide : MonoBehaviour {
  public Camera camera;
  [SerializeField] Text nameText;

  BallHolderController target;

  public void Init(BallHolderController player, Color color) {
    target = player;
    nameText.text = string.Format("▲\n{0}", player.PlayerName);
    nameText.color = color;
  }

  public void UpdatePosition() {
    if(target == null || target.isDead) {
      // A missing or dead target parks the marker far off screen.
      transform.position = Vector3.one * -10000;
      return;
    }
    Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(camera, target.transform.position);

    // Angle from the screen centre to the target with x negated, so zero points up; a target
    // straight right of centre gives atan2(-dx, 0) = -90 degrees, turning the up arrow to the
    // right.
    float dir = Mathf.Atan2(-screenPos.x + Screen.width * 0.5f, screenPos.y - Screen.height * 0.5f);

    // A visible target needs no guide, so the marker is hidden off screen; otherwise it is clamped
    // to the nearest screen edge.
    if(0 < screenPos.x && screenPos.x < Screen.width && 0 < screenPos.y && screenPos.y < Screen.height) {
      screenPos.x = -1000;
      screenPos.y = -1000;
    } else {
      screenPos.x = Mathf.Clamp(screenPos.x, 0, Screen.width);
      screenPos.y = Mathf.Clamp(screenPos.y, 0, Screen.height);
    }

    transform.position = screenPos;
    transform.rotation = Quaternion.Euler(0, 0, dir * Mathf.Rad2Deg);
  }
}
