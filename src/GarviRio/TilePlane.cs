/*
 * Keeps a rectangular grid of tile objects and their numeric tile indices on a plane. Cell (x, y)
 * is centred x units along local +x and y units along local -z. Both arrays are flat, indexed x +
 * y * width, and Update replaces them with fresh, empty arrays whenever the width or cell count
 * stops matching. Placement runs through a ray-plane hit, a cell lookup and SetTile, and
 * GetSaveInfo flattens the indices for storage. Because of ExecuteInEditMode, Update also redraws
 * the grid in the editor.
 */
using UnityEngine;

namespace GarviRio {
    [ExecuteInEditMode]
    public class TilePlane : MonoBehaviour {
        public TileSet tileSet = null;

        public string textureName = "grid";
        public float unitSize = 1.0f;
        public int widthInUnits = 10;
        public int heightInUnits = 10;

        public Color gridColor = Color.white;

        public Material gridMaterial = null;

        // One-dimensional, as Unity serializes no other arrays: cell (x, y) is at x + y * width.
        [SerializeField]
        private GameObject[] _tileArray = null;
        /// <summary>
        /// Parallel to _tileArray with the same indexing; it holds the tile number stored for each
        /// cell.
        /// </summary>
        public short[] _tileIndexArray = null;
        /// <summary>
        /// _arrayWidth records the width the arrays were built with. Going from 10x10 to 20x5 keeps
        /// 100 cells, so only this field reveals the change.
        /// </summary>
        [SerializeField]
        private int _arrayWidth = 0;

        private void Update()
        {
            // A resize allocates new arrays; the old entries are not carried over.
            if (_tileArray == null || _tileIndexArray == null || _arrayWidth != widthInUnits || (widthInUnits * heightInUnits) != _tileArray.Length)
            {
                UpdateArraySize(widthInUnits, heightInUnits);
            }

            DrawGridMeshes();
        }

        public bool TestPlaneForIntersection( Ray inputRay, out Vector3 intersection )
        {
            // The plane passes through the component's position with its up vector as normal.
            // Raycast fails for rays parallel to it or pointing away from it.
            Plane plane = new Plane( transform.up, transform.position );

            float distance = 0.0f;
            if ( plane.Raycast( inputRay , out distance ) )
            {
                intersection = inputRay.origin + distance * inputRay.direction;
                ImmediateGizmos.DrawWireSphere( intersection, 0.5f, Color.red, 0.0f );
                return true;
            }
            else
            {
                intersection = Vector3.zero;
                return false;
            }            
        }

        public Vector3 GetGridCellForPosition( Vector3 position, out int tileX, out int tileY )
        {
            // Working in local space accounts for the plane's position and rotation, so unitSize
            // is measured in local units.
            Vector3 localSpacePos = transform.InverseTransformPoint( position );

            tileX = -1;
            tileY = -1;
            // Cells run along local x and down local -z, as SetTile lays the tiles out. Negative
            // offsets and cells past the grid size give -1. Callers must check for this before
            // indexing.
            if ( localSpacePos.x >= 0.0f )
                tileX = Mathf.FloorToInt( localSpacePos.x / unitSize );

            if (localSpacePos.z <= 0.0f)
                tileY = Mathf.FloorToInt(-localSpacePos.z / unitSize);

			if ( tileX >= widthInUnits ) tileX = -1;
			if ( tileY >= heightInUnits ) tileY = -1;

            // Returns the centre of the cell in world space. With unitSize 1, local (2.3, 0, -4.7)
            // gives cell (2, 4) and local centre (2.5, 0, -4.5).
            return transform.TransformPoint( new Vector3( tileX * unitSize + ( unitSize / 2.0f ), 0.0f, -tileY * unitSize - ( unitSize / 2.0f ) ) );
        }

        public GameObject GetTile(int tileX, int tileY)
        {
            // No bounds check here; the index uses widthInUnits, which Update keeps equal to
            // _arrayWidth.
            return _tileArray[tileX + tileY * widthInUnits];
        }

        public short GetTileIndex(int tileX, int tileY)
        {
            return _tileIndexArray[tileX + tileY * widthInUnits];
        }

        /// <summary>
        /// DestroyImmediate removes the old tile at once, so this also works in the editor. The
        /// index is stored even when newTile is null.
        /// </summary>
        public void SetTile(int tileX, int tileY, short tileIndex, GameObject newTile)
        {
            GameObject tile = GetTile( tileX, tileY );

            if (tile != null)
                DestroyImmediate(tile);

            if ( newTile != null )
            {
                // Parenting comes first so the localPosition below is measured in the plane's
                // space.
                newTile.transform.parent = transform;

                // move into centre of plane
                newTile.transform.localPosition = new Vector3( tileX * unitSize + ( unitSize / 2.0f ), 0.0f, -tileY * unitSize - ( unitSize / 2.0f ) );
            }

            _tileArray[tileX + tileY * widthInUnits] = newTile;
            _tileIndexArray[tileX + tileY * widthInUnits] = tileIndex;
        }

        private void DrawGridMeshes()
        {
            float halfSize = unitSize * 0.5f;     

            // Offsets the position by half the grid along -forward and along right; with 10x10
            // cells of size 1, that is 5 units along each.
            Vector3 corner = transform.position - ( transform.forward * ( widthInUnits * halfSize ) ) + ( transform.right * ( heightInUnits * halfSize ) );

            MeshGizmos.DrawTiledTexturedQuad( 
                corner + ( transform.up * halfSize ),
                -transform.up,
                transform.forward,
                widthInUnits * unitSize,
                heightInUnits * unitSize,
                textureName,
                gridColor,
                widthInUnits,
                heightInUnits );
        }

        private void UpdateArraySize( int xSize, int ySize )
        {
            _arrayWidth = xSize;
            _tileArray = new GameObject[xSize * ySize];
            _tileIndexArray = new short[xSize * ySize];
        }

        [ContextMenu("Erase all children")]
        void EraseAllChildren()
        {
            // Only objects recorded in _tileArray are destroyed; other children stay.
            for (int y = 0; y < heightInUnits; ++y )
            {
                for (int x = 0; x < widthInUnits; ++x)
                {
                    GameObject tile = _tileArray[x + y * widthInUnits];

                    if (tile != null)
                    {
                        DestroyImmediate(tile);

                        _tileArray[x + y * widthInUnits] = null;
                        _tileIndexArray[x + y * widthInUnits] = 0;
                    }
                }            
            }
        }

        [ContextMenu("Erase all children using transform")]
        void EraseAllChildrenUsingTransform()
        {
            // Children are collected first because destroying them while enumerating the transform
            // would change the sequence being walked.
            System.Collections.Generic.List<GameObject> children = new System.Collections.Generic.List<GameObject>();

            foreach ( Transform child in transform)
            {
                children.Add(child.gameObject);            
            }

            foreach ( GameObject obj in children)
            {
                DestroyImmediate(obj);
            }
        }

        public short[] GetSaveInfo()
        {
            // Layout is width, height, then indices row by row: a 3x2 grid gives 8 shorts, and row
            // 1 starts at element 5.
            short[] saveData = new short[ 2 + ( widthInUnits * heightInUnits ) ];

            saveData[0] = (short)widthInUnits;
            saveData[1] = (short)heightInUnits;

            int i = 2;

            for (int y = 0; y < heightInUnits; ++y)
            {
                for (int x = 0; x < widthInUnits; ++x)
                {
                    saveData[i] = _tileIndexArray[x + y * widthInUnits];
                    ++i;
                }
            }

            return saveData;
        }
    }
}
