/*
 * Holds the ordered list of tile prefabs that the editor picks from by index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GarviRio {
	public class TileSet : MonoBehaviour {

        public List<GameObject> tileObjects = null;
	}
}
