/*
 * Plays its particle system and counts the duration down each Update, returning itself to the
 * given pool once the duration runs out; without a pool it only counts.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleForPool : MonoBehaviour {
  ComponentPool<ParticleForPool> pool;
  float lifetime;

  public void Play(float duration, ComponentPool<ParticleForPool> pool) {
    lifetime = duration;
    this.pool = pool;
    GetComponent<ParticleSystem>().Play();
  }

  void Update() {
    lifetime -= Time.deltaTime;
    if(lifetime <= 0) {
      pool?.Return(this);
    }
  }
}
