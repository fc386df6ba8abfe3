/*
 * Keeps this object inside a list of bounding shapes and shows a centred warning box while it is
 * being pushed back. Each Update passes the position through every shape in order, each shape
 * seeing any change made by the one before. When a shape reports a change, the position is written
 * back and the flag set. The flag clears on the first frame that no shape changes it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GarviRio {

	public class OutOfBounds : MonoBehaviour {
	    public List<BoundingShape> boundingShapes = new List<BoundingShape>();

		private bool isOutOfBounds;

		// Use this for initialization
		void Start() {
		    isOutOfBounds = false;
		}
		
		// Update is called once per frame
		void Update() {
            Vector3 pos = this.transform.position;
            bool hasPositionBeenAltered = false;
            foreach (BoundingShape shape in boundingShapes) {
                if (shape.ConstrainPoint(ref pos)) {
                    this.transform.position = pos;
                    OnOutOfBounds();
                    hasPositionBeenAltered = true;
                }
			}
			if (!hasPositionBeenAltered && isOutOfBounds) {
                OnReturnToBounds();
			}
		}

		public void OnOutOfBounds() {
            isOutOfBounds = true;
		}

		public void OnReturnToBounds() {
		    isOutOfBounds = false;
		}
		
	    public void OnGUI() {
            if (isOutOfBounds) {
				int w = 256;
				int h = 128;
				Rect rect = new Rect(Screen.width / 2 - w / 2f, Screen.height / 2 - h / 2, w, h);
				GUILayout.BeginArea(rect, GUI.skin.box);
				GUILayout.Label("You have left the play area!\nPlease turn around!");
			    GUILayout.EndArea();
            }
        }
    }

}
