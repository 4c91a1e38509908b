/*
 * Stores strings in PlayerPrefs under the store's name, a dot and the key.
 */
using UnityEngine;

namespace HyperCasual.Storages {
  public class KeyValueStore {
    string name;

    public static KeyValueStore Get(string name) {
      return new KeyValueStore { name = name };
    }

    public void Set(string key, string value) {
      PlayerPrefs.SetString(name + "." + key, value);
    }
  }
}
