/*
 * Keeps the rank in PlayerPrefs, starting at 1; each Win adds one.
 */
using HyperCasual;
using UnityEngine;

public class ScoreManager : SingletonMonoBehaviour<ScoreManager> {
  public int Rank {
    get {
      return PlayerPrefs.GetInt("Rank", 1);
    }
  }

  public void Win() {
    PlayerPrefs.SetInt("Rank", Rank + 1);
  }
}
