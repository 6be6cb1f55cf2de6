using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Kanga.Utils;
using Core;
using Core.Analytics;
using Core.Utils;
using Core.Audio;



//Block that is used to provide a piece of an Endless run/mini-level
public class EndlessBlock : BaseBehaviour {

	//Value providing an indication as to how dificult this particular mini-level is. Maps to a controll value on the server.
	[SerializeField]
	private int m_difficulty;

	//Endless arena reference
	private EndlessArena m_endlessArena;
	//Height of the block
	private float m_height;
	//All of the rigid bodies within the mini-level
	private List<Rigidbody2D> m_bodies;
	//All of the shapes within the mini-level
	private List<Shape> m_shapes;

	protected override void Awake() {
		base.Awake();

		ArenaObject[] aObjects = GetComponentsInChildren<ArenaObject>();
			
		//Replace the existing objects with the randomized values
        m_shapes = new List<Shape>();
        m_bodies = new  List<Rigidbody2D>();

		for(int i = 0; i < aObjects.Length; i++){
			// A null prefab leaves that object in place, and it is not tracked.
			ArenaObject prefab = aObjects[i].GetPrefab(false, false);
			if(prefab != null) {
                // The sibling index is kept so the replacement draws in the same order as the
                // object it replaces.
                int siblingIndex = aObjects[i].transform.GetSiblingIndex();
				ArenaObject newObj = Instantiate(prefab, transform, false);
                newObj.GetComponent<Transform>().SetSiblingIndex(siblingIndex);
				newObj.transform.position = aObjects[i].transform.position;
				newObj.transform.rotation = aObjects[i].transform.rotation;
				// Destroyed immediately rather than at the end of the frame, so the old object
				// does not linger next to its replacement.
				DestroyImmediate(aObjects[i].gameObject);
                // Only shapes are tracked, and the block destroys itself once the last tracked
                // shape is gone.
                if(newObj as Shape != null)
                {
                    m_shapes.Add(newObj as Shape);
                    m_bodies.Add(newObj.GetComponent<Rigidbody2D>());
                }
				newObj.SetBlock(this);
			}
		}
		//Set the block height
		RectTransform t = (RectTransform)this.transform;
		// Height is read from sizeDelta, so the block's RectTransform must not stretch vertically.
		m_height = t.sizeDelta.y;
	}

	//Disables any moving knubs within this block
	public void RemoveMovingKnub(){
		MovingKnub[] mKnubs = GetComponentsInChildren<MovingKnub>();
		foreach(MovingKnub mk in mKnubs){
			mk.gameObject.SetActive(false);
		}
	}

	//Get the difficulty of this block
	public int GetDifficulty() {
		return m_difficulty;
	}

	//Get the height of the block (Needed for the hight of the stack)
	public float GetHeight() {
		return m_height;
	}

	//Set te block, calls it after we instantiate it in the arena after we set the arena
	public void SetEndlessArena(EndlessArena endlessArena) {
		m_endlessArena = endlessArena;
	}
		
	//Method called when the shape is destroyed. CAN BE EARLY OR LATE as the block might be removed before if the continue button is hit
	public void ShapeDestoryed(Shape shape){
		Rigidbody2D shapeBody = shape.GetComponent<Rigidbody2D>();
		m_shapes.Remove(shape);
		m_bodies.Remove(shapeBody);
		//Method called within shape at the end, can trigger death on the block
		if(m_shapes.Count == 0) {
			//Remove this block from the arena and destroy it
            if(m_endlessArena != null)
			    m_endlessArena.RemoveBlock(this);

			Destroy(gameObject);
		}
	}

	public IEnumerator PopAllBlocks(){
		// Counting down keeps the indexes valid if popping a shape removes it from m_shapes. It
		// yields on even indexes: for 5 shapes, after 4, 2 and 0.
		for(int i = m_shapes.Count - 1; i >= 0; i--) {
			m_shapes[i].Tapped(false);
			//Pop two shapes per frame
			if(i%2 == 0) {
				yield return null;
			}
		}
	}

}
