/*
 * Declares an empty TileSystem class with no members.
 */
using UnityEngine;

namespace GarviRio {
	public class TileSystem {
	}
}
