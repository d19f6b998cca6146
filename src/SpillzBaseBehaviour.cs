/*
 * A BaseBehaviour whose subclasses get AddEventHandlers on every enable and RemoveEventHandlers on
 * every disable, each run after the base call; both hooks do nothing unless overridden.
 */
using Core.Utils;
using UnityEngine;

public class SpillzBaseBehaviour : BaseBehaviour
{
    [SerializeField]
    protected UI.UIAnimator m_uiAnimator;

    protected override void OnEnable()
    {
        base.OnEnable();
        AddEventHandlers();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        RemoveEventHandlers();
    }

    protected virtual void AddEventHandlers()
    {
    }

    protected virtual void RemoveEventHandlers()
    {
    }
}
