/*
 * Records which shape a block is and finds the prefab to spawn for it. GetPrefab chooses by mode.
 * With isEditor true it returns m_prefab. With isAR true it returns this object's own ArenaObject.
 * Otherwise it searches the equipped "blocks" inventory item for the first entry that reports the
 * same shape type, and returns null when there is none. SetPrefab keeps m_shapeType in step with
 * m_prefab, so the editor and non-editor paths resolve the same shape.
 */
using Core.Utils;
using SpillzServerObjects;
using UnityEngine;

[SelectionBase]
public class ArenaObject : BaseBehaviour
{
    public enum ShapeDefines
    {
        SHAPE_CIRCLE_BIG = 0,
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
		/// Values count up from 0 with no gaps, so NUM equals the 40 shapes above it. Unity
		/// serializes enum fields as integers, so inserting an entry before the end shifts every
		/// later value already saved.
		/// </summary>
		NUM
    }

    [SerializeField]
    protected ShapeDefines m_shapeType;

    [SerializeField]
    private ArenaObject m_prefab;


    protected EndlessBlock m_block;


    private const string BLOCK_CATEGORY = "blocks";



    public ShapeDefines GetShapeType()
    {
        return m_shapeType;
    }

    public ArenaObject GetPrefab(bool isAR, bool isEditor = false)
    {
        if (isEditor == false)
        {
            if (isAR == false)
            {
                SpillzInventoryItemBlocks block = (SpillzInventoryItemBlocks)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(BLOCK_CATEGORY);

                if (block)
                {
                    // List order decides the result: the first entry whose shape type matches is
                    // returned.
                    for (int i = 0; i < block.blockList.Length; i++)
                    {
                        GameObject go = block.blockList[i];

                        Shape shape = go.GetComponent<Shape>();

                        if (shape)
                        {
                            ShapeDefines shapeDef = shape.GetShapeType();

                            if (m_shapeType == shapeDef)
                            {
                                return go.GetComponent<ArenaObject>();
                            }
                        }
                        else
                        {
                            // An entry without a Shape component is matched through its
                            // MovingKnub's shape type instead.
                            MovingKnub knub = go.GetComponent<MovingKnub>();

                            ShapeDefines knubDef = knub.GetShapeType();

                            if (m_shapeType == knubDef)
                            {
                                return go.GetComponent<ArenaObject>();
                            }
                        }
                    }
                }
            }
            else
            {
                return gameObject.GetComponent<ArenaObject>();
            }

            // Reached when no blocks item is equipped or no entry matches m_shapeType.
            return null;
        }
        else
        {
            return m_prefab;
        }
    }

    public void SetPrefab(ArenaObject prefab)
    {
        m_prefab = prefab;
        // The shape type is copied from the prefab so that the inventory lookup in GetPrefab finds
        // the same shape.
        m_shapeType = prefab.GetShapeType();
    }

    public void SetBlock(EndlessBlock block)
    {
        m_block = block;
    }
}
