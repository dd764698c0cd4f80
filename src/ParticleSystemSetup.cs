/*
 * Destroys this object once its particle system's main duration has elapsed, counted in
 * fixed-update steps.
 */
using UnityEngine;
using System.Collections;

public class ParticleSystemSetup : MonoBehaviour {
    IEnumerator Start() {
        float timer = GetComponent<ParticleSystem>().main.duration;
        while (timer > 0) {
            yield return new WaitForFixedUpdate();
            timer -= Time.fixedDeltaTime;
        }
        Destroy(this.gameObject);
    }
}
