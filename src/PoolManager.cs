/*
 * Builds one pool each for snowballs, crash effects and trails in Awake from the serialized
 * templates, so renting must wait until this Awake has run.
 */
using HyperCasual;
using UnityEngine;

public class PoolManager : SingletonMonoBehaviour<PoolManager> {
  [SerializeField] SnowBall snowball;
  [SerializeField] ParticleForPool crashEffect;
  [SerializeField] TrailForPool trail;

  public ComponentPool<SnowBall> snowballPool;
  public ComponentPool<ParticleForPool> crashEffectPool;
  public ComponentPool<TrailForPool> trailPool;

  void Awake() {
    snowballPool = new ComponentPool<SnowBall>(snowball);
    crashEffectPool = new ComponentPool<ParticleForPool>(crashEffect);
    trailPool = new ComponentPool<TrailForPool>(trail);
  }
}
