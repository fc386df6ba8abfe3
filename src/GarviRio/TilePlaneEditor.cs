/*
 * Paints tiles at runtime. Each frame it casts a ray from the mouse through the main camera onto
 * the chosen TilePlane. Holding the left button fills empty cells with a copy of the selected
 * TileSet prefab, and the right button clears the cell under the cursor. N cycles the selected
 * prefab, and SaveToFile writes the plane's save array.
 */
using UnityEngine;

namespace GarviRio {
    public class TilePlaneEditor : MonoBehaviour
    {
        public TilePlane currentTilePlane = null;
		public TileSet currentTileSet = null;
        private int selectedTile = 0;

        protected void Update()
        {
            if (Input.GetKeyDown(KeyCode.N))
            {
                CycleCursorTileType();
            }

            if (currentTilePlane != null)
            {
                // Camera.current is set only while a camera is rendering, so the ray comes from the
                // main camera.
                Camera mainCamera = Camera.main;
                if (mainCamera != null)
                {
                    Ray cameraRay = mainCamera.ScreenPointToRay(Input.mousePosition);

                    // Button states are sampled each frame, so holding a button paints or erases
                    // continuously as the mouse moves.
                    ProcessSceneRay(cameraRay, Input.GetMouseButton(0) , Input.GetMouseButton(1) );
                }
            }
        }

        public bool ProcessSceneRay(Ray sceneRay, bool placeButton, bool eraseButton)
        {
            if (currentTilePlane == null) return false;

            Vector3 intersection;
            if (currentTilePlane.TestPlaneForIntersection(sceneRay, out intersection))
            {
                if (placeButton || eraseButton)
                {
                    int tileX, tileY;

                    Vector3 tilePosition = currentTilePlane.GetGridCellForPosition(intersection, out tileX, out tileY);                    

					Debug.Log (""+placeButton+" "+eraseButton+" TileX: "+tileX+" TileY :"+tileY);

                    if (tileX >= 0 && tileY >= 0)
                    {
                        // Placement only fills empty cells, but erasing replaces any cell. With
                        // both buttons held, the cell is cleared and a new copy is placed.
                        if (eraseButton || currentTilePlane.GetTile(tileX, tileY) == null)
                        {
                            GameObject newTile = null;

                            if (placeButton)
                            {
                                GameObject tileObject = currentTileSet.tileObjects[selectedTile];
                                if (tileObject != null)
                                    newTile = Instantiate(tileObject) as GameObject;
                            }

                            // The selected number goes through a byte cast before being stored as
                            // the cell's index.
                            currentTilePlane.SetTile(tileX, tileY, (byte)selectedTile, newTile);
                        }
                        
                        // Returns true for any held button over a valid cell, even when the cell
                        // did not change.
                        return true;
                    }
                }
            }

            return false;
        }

        public void CycleCursorTileType()
        {
            ++selectedTile;

            // Wraps past the last prefab back to 0.
            if (selectedTile >= currentTileSet.tileObjects.Count)
                selectedTile = 0;

            Debug.Log("Selected tile " + selectedTile );
        }

        public void SaveToFile( string fileName )
        {
            short[] saveData = currentTilePlane.GetSaveInfo();
            FileIO.WriteAllText(fileName, Serializer.Serialize(saveData));
        }
    }
}
