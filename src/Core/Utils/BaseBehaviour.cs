/*
 * Base class for the game's components. It gives Unity's lifecycle messages empty virtual bodies
 * for subclasses to override and call base, and adds a delayed Action runner.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Core.Utils
{
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Runs as a coroutine on this component, so deactivating or destroying the GameObject
        /// before the delay ends stops the action. The delay counts scaled game time.
        /// </summary>
        public void Invoke(Action action, float delay)
        {
            StartCoroutine(InvokeAfter(action, delay));
        }

        private IEnumerator InvokeAfter(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}
