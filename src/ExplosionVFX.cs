/*
 * Expanding circular trigger that pushes nearby rigidbodies outward and then destroys itself.
 * Initialize must run right after instantiation. It derives a radius from the area, scales the
 * force, sets the scale range, schedules destruction and plays the bomb sound. Update grows the
 * scale over the lifetime, and OnTriggerStay2D applies an impulse that falls off with the square
 * of distance.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;

[RequireComponent (typeof (CircleCollider2D))]
public class ExplosionVFX : BaseBehaviour
{
    #region Constants

    private const string BOMB_SFX = "BombSFX";

    #endregion

    #region Variables

    private float m_force;
    private float m_lifeTime;
    private float m_area;
    private float m_radius;

    private float m_timer = 0;

    private Vector3 m_initialScale;
    private Vector3 m_targetScale;
    
    #endregion

    #region Implements BaseBehaviour
    public void Initialize (float deltaSize, float lifeTime, float force, float area)
    {
        // Kept above zero so Update's m_timer / m_lifeTime never divides by zero.
        m_lifeTime = Mathf.Max (lifeTime, Mathf.Epsilon);
        m_area = area;
        // Half the side of a square with this area: an area of 5000 gives a radius of about 35.36.
        m_radius = Mathf.Sqrt(m_area) * 0.5f;
        // With a force of 2 and that radius, m_force is about 70.7.
        m_force = force * m_radius;
        m_initialScale = Vector3.one * m_radius;
        m_targetScale = m_initialScale + Vector3.one * deltaSize;

        // Destruction uses the unclamped lifeTime argument.
        Invoke(Die, lifeTime);

        AudioManager.Instance.PlayOneShot (BOMB_SFX, (int)AudioManager.Channel.VFX, 1f);
    }

    protected override void Update()
    {
        // Lerp Scale
        transform.localScale = Vector3.Lerp(m_initialScale, m_targetScale, m_timer / m_lifeTime);

        m_timer += Time.deltaTime;
    }
    #endregion

    #region Event functions
    private void Die()
    {
        Destroy (gameObject);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        Rigidbody2D body = other.gameObject.GetComponent<Rigidbody2D>();
        if(body != null)
        {
            // Direction to add the force
            Vector2 diff = body.transform.position - transform.position;
            // Scaling by the current size makes bodies seem farther away as the explosion grows.
            diff *= transform.localScale.x;

            // Calculate distance without 0s
            float distance = Mathf.Max(diff.magnitude, m_radius);

            // Normalize diff to get the direction
            diff.Normalize();

            // Calculate force
            float force = m_force * body.mass * m_radius * m_radius;

            // Divide by the squared distance
            force /= distance * distance;

            // Apply force to the other object                
            body.AddForce(diff * force, ForceMode2D.Impulse);
        }
    }
    #endregion
}
