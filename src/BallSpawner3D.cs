/*
 * Spawns m_numBalls copies of a ball prefab once at Start. Each copy is parented to this object
 * and placed at a random local position inside a box of size m_area centred on it.
 */
using UnityEngine;

public class BallSpawner3D : Core.Utils.BaseBehaviour
{
    [SerializeField] private GameObject m_ball;
    [SerializeField] private int m_numBalls;
    [SerializeField] private Vector3 m_area;


    protected override void Start()
    {
        for (int i = 0; i < m_numBalls; ++i)
        {
            var ball = Instantiate(m_ball);
            ball.transform.SetParent(transform, false);

            Vector3 pos = Vector3.zero;
            pos.x = UnityEngine.Random.Range(-m_area.x * 0.5f, m_area.x * 0.5f);
            pos.y = UnityEngine.Random.Range(-m_area.y * 0.5f, m_area.y * 0.5f);
            pos.z = UnityEngine.Random.Range(-m_area.z * 0.5f, m_area.z * 0.5f);
            ball.transform.localPosition = pos;
        }
    }
}
