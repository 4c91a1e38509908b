/*
 * While the mouse button is held, heads the player along the mouse's offset from screen centre,
 * screen x and y becoming world x and z.
 */
using UnityEngine;

public class PlayerInput : ISnowBallInput {
  void Update() {
    Vector3 fromCentre = Input.mousePosition - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
    Direction = Input.GetMouseButton(0) ? new Vector3(fromCentre.x, 0, fromCentre.y).normalized : Vector3.zero;
  }
}
