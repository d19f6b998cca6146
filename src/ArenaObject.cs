/*
 * Gives each placeable arena piece a shape type and picks the prefab that should build it. In
 * editor mode the stored prefab is returned, and in AR mode the object itself. Otherwise the
 * equipped block theme is searched for an entry whose shape type matches. SetPrefab copies the
 * prefab's shape type, so a later themed lookup finds the matching themed block.
 */
using Core.Utils;
using RSG;
using UnityEngine;

[SelectionBase]
public class ArenaObject : BaseBehaviour
{
    const string BLOCK_CATEGORY = "blocks";

    /// <summary>
    /// Unity stores serialized enum fields as integers, so inserting or reordering members changes
    /// which shape an existing serialized value refers to.
    /// </summary>
    public enum ShapeDefines
    {
        SHAPE_CIRCLE_BIG,
        SHAPE_CIRCLE_SMALL,
        SHAPE_CIRCLE_TINY,
        SHAPE_L_3_2,
        SHAPE_L_3_2_INVERT,
        SHAPE_L_4_2,
        SHAPE_L_4_2_INVERT,
        SHAPE_L_BIG_LEFT,
        SHAPE_L_BIG_RIGHT,
        SHAPE_LINE_2,
        SHAPE_LINE_3,
        SHAPE_LINE_4,
        SHAPE_LINE_5,
        SHAPE_LINE_6,
        SHAPE_LINE_6_PINNED,
        SHAPE_LINE_7,
        SHAPE_LINE_8,
        SHAPE_LINE_8_PINNED,
        SHAPE_L_SMALL_LEFT,
        SHAPE_L_SMALL_RIGHT,
        SHAPE_RECT_6_2,
        SHAPE_RECT_6_3,
        SHAPE_S_LEFT,
        SHAPE_SQUARE_BIG,
        SHAPE_SQUARE_MEDIUM,
        SHAPE_SQUARE_SMALL,
        SHAPE_S_RIGHT,
        SHAPE_T_LEFT,
        SHAPE_TRIANGLE_BIG,
        SHAPE_TRIANGLE_SMALL,
        SHAPE_TRIANGLE_TINY,
        SHAPE_T_RIGHT,
        RIGHT_SHAPE_U,
        SHAPE_U_LONG,
        MOVING_KNUB,
        SHAPE_BOMB_TRIANGLE_SMALL,
        SHAPE_BOMB_SQUARE_MEDIUM,
        SHAPE_BOMB_CIRCLE_BIG,
        SHAPE_BOMB_CIRCLE_SMALL,
        SHAPE_BOMB_TRIANGLE_BIG,
        /// <summary>
        /// With default numbering, NUM's value equals the number of members before it, which is 40.
        /// </summary>
        NUM
    };
    
    [SerializeField] private ArenaObject m_prefab;
    [SerializeField] protected ShapeDefines m_shapeType;
    protected EndlessBlock m_block;

    public ShapeDefines GetShapeType()
    {
        return m_shapeType;
    }
    
    /// <summary>
    /// Returns null when no block theme is equipped or when no themed entry matches the shape type.
    /// </summary>
    public ArenaObject GetPrefab(bool isAR, bool isEditor = false)
    {
        if (!isEditor)
        {
            if (!isAR)
            {
                var blockTheme = (SpillzInventoryItemBlocks) MonoSingleton<InventoryItemThemeManager>.Instance
                    .GetCurrentlyEquippeditemFromCatagory(BLOCK_CATEGORY);
                if (blockTheme)
                {
                    for (var i = 0; i < blockTheme.blockList.Length; ++i)
                    {
                        var current = blockTheme.blockList[i];
                        var shape = current.GetComponent<Shape>();
                        
                        if (shape)
                        {
                            var shapeType = shape.GetShapeType();
                            // For example, a SHAPE_LINE_3 object returns the first themed entry
                            // whose Shape reports SHAPE_LINE_3, and later matches are ignored.
                            if (m_shapeType == shapeType)
                            {
                                return current.GetComponent<ArenaObject>();
                            }
                        }
                        else
                        {
                            // A theme entry without a Shape component is read as a MovingKnub, so
                            // each entry must carry one of the two.
                            var blockShape = current.GetComponent<MovingKnub>();
                            var shapeType = blockShape.GetShapeType();

                            if (m_shapeType == shapeType)
                            {
                                return current.GetComponent<ArenaObject>();
                            }
                        }
                    }
                }
            }
            else
            {
                return gameObject.GetComponent<ArenaObject>();
            }

            return null;
        }
        
        return m_prefab;
    }

    public void SetPrefab(ArenaObject prefab)
    {
        m_prefab = prefab;
        m_shapeType = prefab.GetShapeType();
    }

    public void SetBlock(EndlessBlock block)
    {
        m_block = block;
    }
}
