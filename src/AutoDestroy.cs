/*
 * Destroys its GameObject m_wait seconds after Start, counted in scaled game time, so a zero time
 * scale holds it back.
 */
using System.Collections;
using Core.Utils;
using SpillzServerObjects;
using UnityEngine;

public class AutoDestroy : BaseBehaviour
{
    [SerializeField] private float m_wait;

    protected override void Start()
    {
        base.Start();

        StartCoroutine(KillMe());
    }

    IEnumerator KillMe()
    {
        yield return new WaitForSeconds(m_wait);

        Destroy(gameObject);
    }
}
