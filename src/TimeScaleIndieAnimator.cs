/*
 * Advances the Animator extra each frame by real time scaled by one minus timeScale.
 */
using UnityEngine;

public class TimeScaleIndieAnimator : MonoBehaviour
{
    Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        animator.Update(Time.unscaledDeltaTime * (1.0f - Time.timeScale));
    }
}
