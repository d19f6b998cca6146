using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// One section of the endless arena
/// </summary>
public class EndlessBlock : BaseBehaviour
{
    #region Fields

    /// <summary>
    /// Used to determine how likely or not the arena is to spawn
    /// </summary>
    [SerializeField]
    private int m_difficulty = 0;

    /// <summary>
    /// A reference to the endless arena that this block belongs to
    /// </summary>
    private EndlessArena m_endlessArena;

    /// <summary>
    /// The height of all the shapes in this block
    /// </summary>
    private float m_height = 0.0f;
    #endregion

    /// <summary> List of rigid bodies that are under this object. </summary>
    private List<Rigidbody2D> m_bodies;

    /// <summary> List of shapes that are under this object. </summary>
    private List<Shape> m_shapes;

    #region Methods
    protected override void Awake()
    {
        base.Awake();
        ArenaObject[] objects = GetComponentsInChildren<ArenaObject>();

        // cache the references to the physics and shape components.
        m_shapes = new List<Shape>();
        m_bodies = new List<Rigidbody2D>();

        for (int i = 0; i < objects.Length; i++)
        {
            // Each placeholder is replaced by an instance of its prefab at the same sibling index,
            // position and rotation, so the layout and draw order are kept.
            ArenaObject prefab = objects[i].GetPrefab(false);
            if (prefab != null)
            {
                int index = objects[i].transform.GetSiblingIndex();
                ArenaObject instance = GameObject.Instantiate(prefab, transform, false);
                instance.transform.SetSiblingIndex(index);
                instance.transform.position = objects[i].transform.position;
                instance.transform.rotation = objects[i].transform.rotation;
                // DestroyImmediate is used so the placeholder is gone before later lookups in the
                // same frame.
                DestroyImmediate(objects[i].gameObject);

                // Only shapes are tracked, so non-shape objects never count towards the block
                // being cleared.
                if ((instance as Shape) != null)
                {
                    m_shapes.Add(instance as Shape);
                    m_bodies.Add(instance.GetComponent<Rigidbody2D>());
                }

                instance.SetBlock(this);
            }
        }

        // get the height of the block
        RectTransform rectTransform = (RectTransform)transform;
        // The height comes from the RectTransform's sizeDelta, so the block's layout rect must
        // match its content for stacking to line up.
        m_height = rectTransform.sizeDelta.y;
    }

    /// <summary>
    /// Remove all moving Knubs from an Endless Block to stop them moving
    /// </summary>
    public void RemoveMovingKnub()
    {
        MovingKnub[] movingKnubs = GetComponentsInChildren<MovingKnub>();

        foreach (MovingKnub movingKnub in movingKnubs)
        {
            movingKnub.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gets how difficult this block is.
    /// </summary>
    /// <returns>The difficulty of this block.</returns>
    public int GetDifficulty()
    {
        return m_difficulty;
    }

    /// <summary>
    /// Gets the height.
    /// </summary>
    public float GetHeight()
    {
        return m_height;
    }

    /// <summary>
    /// Sets the endless arena.
    /// </summary>
    /// <param name="endlessArena">Endless arena.</param>
    public void SetEndlessArena(EndlessArena endlessArena)
    {
        m_endlessArena = endlessArena;
    }

    /// <summary>
    /// When a child is tell this that it has been tapped
    /// </summary>
    public void ShapeDestoryed(Shape shape)
    {
        Rigidbody2D body = shape.GetComponent<Rigidbody2D>();

        m_shapes.Remove(shape);
        m_bodies.Remove(body);

        // if all of the shapes have been destroyed, then notify arena of destruction.
        if (m_shapes.Count == 0)
        {
            if (m_endlessArena != null)
            {
                m_endlessArena.RemoveBlock(this);
            }

            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Pops all shape children of this block.
    /// </summary>
    public IEnumerator PopAllBlocks()
    {
        for (int i = m_shapes.Count - 1; i >= 0; i = Mathf.Min(i, m_shapes.Count) - 1)
        {
            // This goes backwards because Tapped may call ShapeDestoryed, which removes the shape
            // from m_shapes; shapes destroyed meanwhile shorten the list, so the index follows it.
            m_shapes[i].Tapped(false);
            // Yielding every other shape pops about two shapes per frame.
            if (i % 2 == 0)
            {
                yield return null;
            }
        }
    }
	#endregion
}
