// Stands in for the DOTween plug-in: a tween ends at once at its end value.
using UnityEngine;

namespace DG.Tweening {
  public enum Ease { OutElastic }

  public class Tweener {
    public Tweener SetEase(Ease ease) => this;
  }

  public static class ShortcutExtensions {
    public static Tweener DOMoveY(this Transform t, float endValue, float duration) {
      Vector3 p = t.position;
      p.y = endValue;
      t.position = p;
      return new Tweener();
    }
  }
}
