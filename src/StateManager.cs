/*
 * Runs a chain of game states, each offering start, end and physics-step streams. Timed states
 * move on by themselves after their Duration: Matching 1 s, CountDown 3 s, then Game; Result 3 s,
 * Back 1 s, then Title. Title, Game and SkinUI have no Next and wait for ShiftTo. The first Update
 * enters Title.
 */
using HyperCasual;
using UnityEngine;
using UniRx;

public class StateManager : SingletonMonoBehaviour<StateManager> {
  public class State {
    public Subject<Unit> OnStart = new Subject<Unit>(), OnEnd = new Subject<Unit>(), OnFixedUpdate = new Subject<Unit>();
    public float Duration;
    public State Next;
  }

  public static State Title, Matching, CountDown, Game, Result, Back, SkinUI;

  public State Current { get; private set; }
  float elapsed;

  /// <summary>
  /// Other components subscribe to these static states, so this Awake has to run before theirs.
  /// </summary>
  void Awake() {
    Title = new State();
    Game = new State();
    SkinUI = new State();
    Back = new State { Duration = 1, Next = Title };
    Result = new State { Duration = 3, Next = Back };
    CountDown = new State { Duration = 3, Next = Game };
    Matching = new State { Duration = 1, Next = CountDown };
  }

  void FixedUpdate() {
    Current?.OnFixedUpdate.OnNext(Unit.Default);
  }

  void Update() {
    if(Current == null) {
      ShiftTo(Title);
      return;
    }
    elapsed += Time.deltaTime;
    // Elapsed counts from the last shift, so CountDown moves to Game once its Updates add up to 3
    // seconds.
    if(Current.Next != null && elapsed >= Current.Duration) {
      ShiftTo(Current.Next);
    }
  }

  /// <summary>
  /// End fires while the old state is still current and Start after the switch; shifting to the
  /// same state fires both again.
  /// </summary>
  public void ShiftTo(State next) {
    Current?.OnEnd.OnNext(Unit.Default);
    Current = next;
    elapsed = 0;
    next.OnStart.OnNext(Unit.Default);
  }
}
