using UnityEngine;

namespace Kanga
{
    public static class CrossPromotion
    {
        /// <summary>
        /// An object of the screen set to the given active state while the promotion is shown.
        /// </summary>
        public class VisualDependency
        {
            public bool activeState;
            public GameObject target;

            public VisualDependency(bool activeState, GameObject target)
            {
                this.activeState = activeState;
                this.target = target;
            }
        }
    }
}
