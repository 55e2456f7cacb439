/*
 * Runs a nested iterator chain through ExtendedCoroutine to test how it steps into sub-enumerators
 * and treats yielded Stopper objects, logging a marker at each step.
 */
using System.Collections;
using System.Timers;
using UnityEngine;

public class CoroutinesTest : MonoBehaviour {
    bool stopRequested;
    /// <summary>
    /// This wrapper is the one passed to StartCoroutine, and Update calls Stop on it once
    /// stopRequested is true.
    /// </summary>
    ExtendedCoroutine stopper;

    void Start() {

        stopper = new ExtendedCoroutine(Coroutine2());
        stopRequested = false;
        StartCoroutine(stopper);

    }

    /// <summary>
    /// Only Coroutine2 is wrapped in Start; this chain is not started.
    /// </summary>
    IEnumerator Coroutine1() {
        Debug.Log("0");
        yield return null;
        Debug.Log("1");
        yield return SubCoroutine1();
        Debug.Log("2");
        yield return new ExtendedCoroutine.Stopper();
        Debug.Log("3");
    }

    IEnumerator SubCoroutine1() {
        Debug.Log("1.1");
        yield return null;
        Debug.Log("1.2");
        yield return null;
        Debug.Log("1.3");
    }

    IEnumerator Coroutine2() {
        Debug.Log("a");
        yield return SubCoroutine2();
        Debug.Log("b");
    }

    IEnumerator SubCoroutine2() {
        Debug.Log("ai");
        // Yields a Stopper right after logging ai; the log shows which later markers still appear.
        yield return new ExtendedCoroutine.Stopper();
        yield return Sub1SubCoroutine2();
        Debug.Log("aj");
        yield return Sub2SubCoroutine2();
        Debug.Log("ak");
    }

    IEnumerator Sub1SubCoroutine2() {
        yield return null;
        Debug.Log("aix");
        yield break;
    }

    IEnumerator Sub2SubCoroutine2() {
        Debug.Log("ajx");
        yield break;
    }

    void Update() {
        if (stopRequested)
            stopper.Stop();
    }
}
