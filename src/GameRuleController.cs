/*
 * Runs the rivals of a match by subscribing to StateManager phases in Awake. Matching spawns
 * rivalCount copies of the rival template evenly on a circle, each with a random name and a
 * direction guide in a random colour; CountDown makes them non-kinematic and gives them balls;
 * every Game physics step drives living rivals and guides and checks for the end. The spawned
 * lists outlive these callbacks, so the cleanup when Back ends keeps the next Matching from adding
 * to the previous rivals.
 */
using System.Collections.Generic;
using HyperCasual;
using UnityEngine;
using UniRx;

public class GameRuleController : SingletonMonoBehaviour<GameRuleController> {
  /// <summary>
  /// Names are drawn with repetition, so two rivals can share one.
  /// </summary>
  public static string[] nameList = {
    "Ace", "Alex", "Amy", "Anna", "Ben", "Bella", "Bill", "Bob", "Brad", "Cara",
    "Carl", "Chloe", "Chris", "Cindy", "Dan", "Dana", "Dave", "Dora", "Ed", "Ella",
    "Emma", "Eric", "Eva", "Finn", "Fay", "Fred", "Gail", "Gary", "Gina", "Glen",
    "Grace", "Greg", "Hal", "Hana", "Hank", "Holly", "Ian", "Ida", "Iris", "Ivan",
    "Jack", "Jade", "Jane", "Jay", "Jill", "Joe", "John", "June", "Kai", "Kate",
    "Ken", "Kim", "Kurt", "Kyle", "Lana", "Leo", "Lily", "Liz", "Lou", "Luke",
    "Mae", "Mark", "Mary", "Max", "Meg", "Mia", "Mike", "Mila", "Nate", "Neil",
    "Nell", "Nick", "Nina", "Noah", "Nora", "Olga", "Omar", "Otto", "Owen", "Pam",
    "Pat", "Paul", "Pete", "Phil", "Quinn", "Rae", "Ray", "Rex", "Rita", "Rob",
    "Rosa", "Roy", "Ruby", "Ryan", "Sam", "Sara", "Sean", "Sid", "Sky", "Sue",
    "Ted", "Tess", "Tim", "Tina", "Toby", "Tom", "Uma", "Val", "Vera", "Vic",
    "Wade", "Walt", "Wendy", "Will", "Xena", "Yuki", "Yves", "Zack", "Zane", "Zoe",
  };

  [SerializeField] BallHolderController rivalTemplate;
  [SerializeField] DirectionGuide guideTemplate;
  [SerializeField] int rivalCount = 3;
  [SerializeField] float spawnRadius = 6;

  List<BallHolderController> rivals = new List<BallHolderController>();
  List<DirectionGuide> guides = new List<DirectionGuide>();

  void Awake() {
    StateManager.Matching.OnStart.Subscribe(_ => {
      for(int i = 0; i < rivalCount; i++) {
        BallHolderController rival = Instantiate(rivalTemplate);
        // With rivalCount 3 and spawnRadius 6 the angles are 0, 120 and 240 degrees, giving (6, 0,
        // 0), (-3, 0, 5.2) and (-3, 0, -5.2).
        float angle = 2 * Mathf.PI * i / rivalCount;
        Vector3 position = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * spawnRadius;
        rival.transform.SetParent(transform);
        rival.transform.position = position;
        // Looking along minus the position faces each rival towards the centre.
        rival.transform.rotation = Quaternion.LookRotation(-position);
        rival.PlayerName = nameList[Random.Range(0, nameList.Length)];
        rival.gameObject.SetActive(true);
        rivals.Add(rival);

        DirectionGuide guide = Instantiate(guideTemplate);
        // Placed beside the template under the same parent, so guides sit in the same canvas.
        guide.transform.SetParent(guideTemplate.transform.parent);
        guide.gameObject.SetActive(true);
        guide.Init(rival, new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
        guides.Add(guide);
      }
    });

    StateManager.CountDown.OnStart.Subscribe(_ => {
      foreach(BallHolderController rival in rivals) {
        // Until here the rivals are kinematic, so velocity gained from hits does not move them.
        rival.GetComponent<Rigidbody>().isKinematic = false;
        rival.SetSnowBall();
      }
    });

    StateManager.Game.OnFixedUpdate.Subscribe(_ => {
      foreach(BallHolderController rival in rivals) {
        if(!rival.isDead) {
          rival._FixedUpdate();
        }
      }
      guides.ForEach(guide => guide.UpdatePosition());

      // The match ends when the player dies or every rival is dead; the win is recorded only if
      // the player is alive. With no rivals at all, the first Game step counts as a win.
      bool playerDead = PlayerStateController.Instance.GetComponent<BallHolderController>().isDead;
      if(playerDead || rivals.TrueForAll(rival => rival.isDead)) {
        if(!playerDead) {
          ScoreManager.Instance.Win();
        }
        StateManager.Instance.ShiftTo(StateManager.Result);
      }
    });

    StateManager.Back.OnEnd.Subscribe(_ => {
      // Rivals and guides are destroyed first and the lists emptied afterwards.
      rivals.ForEach(rival => Destroy(rival.gameObject));
      guides.ForEach(guide => Destroy(guide.gameObject));
      rivals.Clear();
      guides.Clear();
    });
  }
}
