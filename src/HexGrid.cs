/*
 * Builds a hex grid rendered as one mesh. Refresh lays out row × col cells and places sprite
 * objects for cells listed in grids. It also gives blocked cells 2D polygon colliders under a
 * composite collider, copies the composite outline into navigation obstacles and has HexMesh
 * triangulate the cells. Cells sit in one flat array at index x + z * row, the packing GetCorners
 * and TouchCell rely on. Rays are mapped back to a cell through HexCoordinates, and touching a
 * cell records its packed code in selecteds and rebuilds the mesh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HexCell
{
    public HexCoordinates coordinates;
    public Color color;
    public Vector3 position;
    public bool selected;
}
public class HexGrid : MonoBehaviour
{
    public void Refresh()
    {
        if (colliderObj == null)
        {
            colliderObj = new GameObject("colliderObj");
            colliderObj.AddComponent<CompositeCollider2D>();
            colliderObj.transform.SetParent(transform);
            colliderObj.transform.localPosition = Vector3.zero;
            colliderObj.transform.RotateX(90);
        }
        if (navObj == null)
        {
            navObj = new GameObject("navObj");
            navObj.transform.SetParent(transform);
            navObj.transform.localPosition = Vector3.zero;
        }

        // Old blocked-cell colliders are destroyed immediately, so the layout below starts from
        // none and adds them again.
        foreach (var collider in colliderObj.GetComponentsInChildren<PolygonCollider2D>(true))
        {
            GameObject.DestroyImmediate(collider);
        }
        if (selecteds == null) selecteds = new List<int>();
        selecteds.Clear();
        // OnInit does nothing after its first call, but it must run before Triangulate so the mesh
        // and its lists exist.
        hexMesh.OnInit();

        // Example: outerRadius 1 gives innerRadius 0.866025404, and neighbouring cell centres in a
        // line are 2 × innerRadius apart.
        gridInfo.innerRadius = gridInfo.outerRadius.Value * 0.866025404f;
        cells = new HexCell[gridInfo.col.Value * gridInfo.row.Value];

        if (gridInfo.vert)
        {
            // z runs over col and x over row, so cell (x, z) lands at index x + z * row; with row
            // 6, cell (1, 2) is index 13.
            for (int z = 0, i = 0; z < gridInfo.col.Value; z++)
            {
                for (int x = 0; x < gridInfo.row.Value; x++)
                {
                    cells[i++] = CreateVertCell(x, z);
                }
            }
        }
        else
        {
            for (int z = 0, i = 0; z < gridInfo.col.Value; z++)
            {
                for (int x = 0; x < gridInfo.row.Value; x++)
                {
                    cells[i++] = CreateHorCell(x, z);
                }
            }
        }
        // RotateX (UnityExtend) sets the angle, so calling it on every Refresh does not
        // accumulate.
        navObj.transform.RotateX(-transform.localEulerAngles.x);

        // Must follow the cell loops, because laying out the cells is what adds the blocked-cell
        // colliders whose composite outline this reads.
        ResetNavObj();

        hexMesh.Triangulate(cells, GetCorners());
    }

    private void ResetNavObj()
    {
        // colliderObj is switched on only while its outline is read and is left inactive
        // afterwards, so only the copies under navObj stay active.
        colliderObj.SetActive(true);
        //删除所有旧polyCollider
        foreach (var iPolyCollider in navObj.GetComponentsInChildren<PolygonCollider2D>())
        {
            GameObject.DestroyImmediate(iPolyCollider.gameObject);
        }
        var compoCollider = colliderObj.GetComponent<CompositeCollider2D>();
        var pointss = new Vector2[compoCollider.pathCount][];
        // Each composite path, an outline of merged blocked cells, becomes its own child with a
        // PolygonCollider2D and a PolyNavObstacle holding that path's points.
        for (int i = 0; i < compoCollider.pathCount; i++)
        {
            var points = new Vector2[compoCollider.GetPathPointCount(i)];
            compoCollider.GetPath(i, points);

            var iplGo = new GameObject("polyNavObj");
            iplGo.AddComponent<PolygonCollider2D>();
            iplGo.AddComponent<PolyNavObstacle>();
            iplGo.transform.SetParent(navObj.transform);
            iplGo.transform.localPosition = Vector3.zero;
            iplGo.transform.RotateX(0);
            iplGo.GetComponent<PolygonCollider2D>().points = points;
        }

        colliderObj.SetActive(false);
    }

    Vector3[] GetCorners()
    {
        var corners = gridInfo.vert ? gridInfo.GetVertCorners() : gridInfo.GetHorCorners();
        if (gridInfo.vert)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                // Recovers x and z from the flat index: with row 6, i 13 gives x 1 and z 2.
                SetVertCell(cells[i], i % gridInfo.row.Value, i / gridInfo.row.Value, corners);
            }
        }
        else
        {
            for (int i = 0; i < cells.Length; i++)
            {
                SetHorCell(cells[i], i % gridInfo.row.Value, i / gridInfo.row.Value, corners);
            }
        }
        return corners;
    }

    private HexCell[] cells;
    public HexGridInfo gridInfo;
    public Color defaultColor = Color.white;
    public List<HexGridData> grids;
    public HexMesh hexMesh;
    private GameObject colliderObj;
    private GameObject navObj;
    [System.NonSerialized] public List<int> selecteds;

    void SetVertCell(HexCell cell, int x, int z, Vector3[] corners)
    {
        Vector3 pos;
        // z / 2 is integer division, so odd rows shift by half a cell. With innerRadius 0.866,
        // cell (0, 1) sits at x 0.866 and cell (0, 2) back at x 0; rows are 1.5 × outerRadius
        // apart.
        pos.x = (x + z * 0.5f - z / 2) * (gridInfo.innerRadius * 2f);
        pos.y = 0f;
        pos.z = z * (gridInfo.outerRadius.Value * 1.5f);
        cell.position = pos;
        AddSpriteForCell(cell, x, z, pos, corners);
    }

    void SetHorCell(HexCell cell, int x, int z, Vector3[] corners)
    {
        Vector3 pos;
        pos.x = x * (gridInfo.outerRadius.Value * 1.5f);
        pos.y = 0f;
        // Flat-top mirror of SetVertCell: columns are 1.5 × outerRadius apart along x, and odd
        // columns shift half a cell along z.
        pos.z = (z + x * 0.5f - x / 2) * (gridInfo.innerRadius * 2f);
        cell.position = pos;
        AddSpriteForCell(cell, x, z, pos, corners);
    }

    void AddSpriteForCell(HexCell cell, int x, int z, Vector3 pos, Vector3[] corners)
    {
        // Packs x into the low 16 bits and z above them, so x 3 and z 2 give 131075; selecteds
        // uses the same key.
        var coor = x | (z << 16);
        var idx = grids.FindIndex((g) => g.coor == coor);
        if (idx != -1)
        {
            var grid = grids[idx];
            if (grids[idx].sprite != null)
            {
                if (grid.go == null)
                {
                    grid.go = new GameObject();
                    grid.go.AddComponent<SpriteRenderer>();
                    grid.go.transform.SetParent(transform);
                }
                grid.go.transform.localPosition = pos;
                grid.go.transform.RotateX(-transform.localEulerAngles.x);
                var spr = grid.go.GetComponent<SpriteRenderer>();

                spr.sprite = grid.sprite;
                spr.gameObject.name = $"{spr.sprite.name},({x},{z})";
                if (grid.inmoveable)
                {
                    // GetCorners runs this again for every cell, so a blocked cell's collider is
                    // found by its offset and reused.
                    var cl = colliderObj.GetComponents<PolygonCollider2D>().FirstOrDefault(c => c.offset == new Vector2(pos.x, pos.z));
                    if (cl == null)
                    {
                        cl = colliderObj.AddComponent<PolygonCollider2D>();
                    }
                    // Points are the corner offsets with the scale divided back out; with scale 1
                    // each lands at the unscaled corner divided by 0.9999, a hexagon marginally
                    // larger than the cell.
                    cl.points = new Vector2[] {
                        new Vector2(corners[0].x / (gridInfo.scale -0.0001f), corners[0].z / (gridInfo.scale - 0.0001f)),
                        new Vector2(corners[1].x/ (gridInfo.scale - 0.0001f), corners[1].z/ (gridInfo.scale - 0.0001f)),
                        new Vector2(corners[2].x/ (gridInfo.scale - 0.0001f), corners[2].z/ (gridInfo.scale - 0.0001f)),
                        new Vector2(corners[3].x/ (gridInfo.scale - 0.0001f), corners[3].z/ (gridInfo.scale - 0.0001f)),
                        new Vector2(corners[4].x/ (gridInfo.scale - 0.0001f), corners[4].z/ (gridInfo.scale - 0.0001f)),
                        new Vector2(corners[5].x/ (gridInfo.scale - 0.0001f), corners[5].z/ (gridInfo.scale - 0.0001f))
                    };
                    // The offset puts the polygon at the cell centre's x and z, and it is also the
                    // key the lookup above matches on.
                    cl.offset = new Vector2(pos.x, pos.z);
                    cl.usedByComposite = true; //使用附加碰撞体，当有附加碰撞体时，物体的碰撞体必须是可移动碰撞体。
                }
                else
                {
                    GameObject.DestroyImmediate(grid.go.GetComponent<PolygonCollider2D>());
                }
                grids[idx] = grid;

                return;
            }
            else if (grid.go != null)
            {
                GameObject.DestroyImmediate(grid.go);
            }
            // Entries without a sprite are dropped from grids during layout, along with any sprite
            // object they held.
            grids.RemoveAt(idx);
        }
    }

    void GenarateHexCollider()
    {
        for (int i = 0; i < grids.Count; i++)
        {
            if (grids[i].inmoveable)
            {

            }
        }
    }

    HexCell CreateVertCell(int x, int z)
    {
        HexCell cell = new HexCell();

        var corners = gridInfo.vert ? gridInfo.GetVertCorners() : gridInfo.GetHorCorners();
        SetVertCell(cell, x, z, corners);

        // SetVertCell runs before this lookup and drops entries without a sprite, so only cells
        // whose entry has a sprite take the entry's colour; the others get defaultColor.
        cell.coordinates = HexCoordinates.FromVertOffsetCoordinates(x, z);

        var coor = x | (z << 16);
        var idx = grids.FindIndex((g) => g.coor == coor);
        if (idx != -1)
        {
            var grid = grids[idx];
            cell.color = grid.color;
        }
        else
        {
            cell.color = defaultColor;
        }
        return cell;
    }

    HexCell CreateHorCell(int x, int z)
    {
        HexCell cell = new HexCell();

        var corners = gridInfo.vert ? gridInfo.GetVertCorners() : gridInfo.GetHorCorners();
        SetHorCell(cell, x, z, corners);

        cell.coordinates = HexCoordinates.FromHorOffsetCoordinates(x, z);

        cell.color = defaultColor;
        var coor = x | (z << 16);
        var idx = grids.FindIndex((g) => g.coor == coor);
        if (idx != -1)
        {
            var grid = grids[idx];
            cell.color = grid.color;
        }
        else
        {
            cell.color = defaultColor;
        }

        return cell;
    }

    void Update()
    {
        // Runs every frame while the left button is held, so dragging marks each cell the cursor
        // passes over.
        if (Input.GetMouseButton(0))
        {
            HandleInput();
        }
    }

    void HandleInput()
    {
        Ray inputRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // The hit can be any 3D collider, such as the MeshCollider that HexMesh keeps in step with
        // the grid mesh.
        if (Physics.Raycast(inputRay, out hit))
        {
            TouchCell(hit.point);
        }
    }

    public bool HandleEditorInput(Ray inputRay, bool revert)
    {
        RaycastHit hit;
        if (Physics.Raycast(inputRay, out hit))
        {
            TouchCell(hit.point, revert);
            // True means the ray hit a collider, not that a cell changed.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps a world hit to a cell and marks or clears it; a hit outside the grid touches no cell.
    /// </summary>
    void TouchCell(Vector3 pos, bool revert = false)
    {
        // Converting to grid-local space keeps the grid's position, rotation and scale out of the
        // cell lookup.
        pos = transform.InverseTransformPoint(pos);
        HexCoordinates coordinates = gridInfo.vert ? HexCoordinates.FromPositionVert(pos, gridInfo.outerRadius.Value, gridInfo.innerRadius) : HexCoordinates.FromPositionHor(pos, gridInfo.outerRadius.Value, gridInfo.innerRadius);
        if (coordinates.X < 0 || coordinates.X >= gridInfo.row.Value || coordinates.Z < 0 || coordinates.Z >= gridInfo.col.Value)
        {
            return;
        }
        // Example: row 6, X 2 and Z 3 give index 20 and code 2 | 3 << 16 = 196610.
        int index = coordinates.X + coordinates.Z * gridInfo.row.Value;
        HexCell cell = cells[index];
        int code = coordinates.X | (coordinates.Z << 16);

        // The Contains checks keep each code in selecteds at most once.
        if (!selecteds.Contains(code) && !revert)
        {
            selecteds.Add(code);
        }
        else if (selecteds.Contains(code) && revert)
        {
            selecteds.Remove(code);
        }
        cell.selected = !revert;
        // Every touch rebuilds the whole mesh, and GetCorners lays out every cell again before
        // that.
        hexMesh.Triangulate(cells, GetCorners());
    }
}
