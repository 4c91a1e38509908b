// Stands in for Unity's UI widgets: they only keep what is set on them.
namespace UnityEngine.UI {
  public class Text : Component {
    public string text;
    public Color color;
  }

  public class Image : Component {
    public Sprite sprite;
  }

  public class Button : Component {}

  public class InputField : Component {
    public string text;
  }
}
