// Stand-in for the studio framework's coroutine runner for plain classes (Framework.CoroutineUtils), written from this project's callers.
using System.Collections;
using UnityEngine;

namespace Framework
{
    /// <summary>Runs coroutines for code that has no behaviour of its own, on a hidden object kept across scenes.</summary>
    public static class CoroutineUtils
    {
        sealed class Runner : MonoBehaviour
        {
        }

        static Runner s_Runner;

        static Runner GetRunner()
        {
            if (s_Runner == null)
            {
                var gameObject = new GameObject("CoroutineUtils");
                Object.DontDestroyOnLoad(gameObject);
                s_Runner = gameObject.AddComponent<Runner>();
            }

            return s_Runner;
        }

        public static Coroutine StartCoroutine(IEnumerator routine) => GetRunner().StartCoroutine(routine);

        public static void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null && s_Runner != null)
            {
                s_Runner.StopCoroutine(coroutine);
            }
        }
    }
}
