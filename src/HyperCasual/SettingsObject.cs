/*
 * Creates one shared T on first access to Instance.
 */
namespace HyperCasual {
  public class SettingsObject<T> where T : class, new() {
    static T instance;

    public static T Instance {
      get {
        return instance ??= new T();
      }
    }
  }
}
