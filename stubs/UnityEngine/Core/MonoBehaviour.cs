// Stands in for Unity's engine: MonoBehaviour (coroutines, Invoke, print) and the yield instructions.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [System.NonSerialized] internal bool m_awoken;
        [System.NonSerialized] internal bool m_live;
        [System.NonSerialized] internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.m_routine == routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);

        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.m_routine.GetType().Name.StartsWith("<" + methodName + ">"));

        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Coroutines.AddInvoke(this, methodName, time);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_until;

        public WaitForSecondsRealtime(float time)
        {
            m_until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < m_until;
    }
}
