/*
 * Owns the grid's single mesh and its collider. OnInit creates them once. Each Triangulate call
 * rebuilds the whole mesh from the cells, drawing every hexagon as a fan of six triangles and a
 * smaller inner hexagon over selected cells. It then points the MeshCollider at the result, so
 * raycasts hit what is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class HexMesh : MonoBehaviour
{
    public void OnInit()
    {
        if (inited) return;

        inited = true;

        GetComponent<MeshFilter>().mesh = hexMesh = new Mesh();
        meshCollider = gameObject.GetComponent<MeshCollider>();
        if (meshCollider == null)
        {
            meshCollider = gameObject.AddComponent<MeshCollider>();
        }

        hexMesh.name = "Hex Mesh";
        vertices = new List<Vector3>();
        triangles = new List<int>();
        colors = new List<Color>();
    }

    public void Triangulate(HexCell[] cells, Vector3[] corners)
    {
        // Everything is cleared first so nothing from the previous build remains; vertices are
        // assigned before triangles so every index refers to an existing vertex.
        hexMesh.Clear();
        vertices.Clear();
        triangles.Clear();
        colors.Clear();
        for (int i = 0; i < cells.Length; i++)
        {
            Triangulate(cells[i], corners);
        }
        hexMesh.vertices = vertices.ToArray();
        hexMesh.triangles = triangles.ToArray();
        hexMesh.colors = colors.ToArray();
        hexMesh.RecalculateNormals();
        meshCollider.sharedMesh = hexMesh;
    }

    void AddTriangleColor(Color color)
    {
        colors.Add(color);
        colors.Add(color);
        colors.Add(color);
    }

    void Triangulate(HexCell cell, Vector3[] corners)
    {
        var center = cell.position;
        for (int i = 0; i < 6; i++)
        {
            // Triangles share no vertices, so a cell takes 18 vertices, or 36 when selected;
            // corners[i + 1] means seven corners are needed.
            AddTriangle(center, center + corners[i], center + corners[i + 1]);
            AddTriangleColor(cell.color);
        }

        if (cell.selected)
        {
            for (int i = 0; i < 6; i++)
            {
                // The inner hexagon is 0.8 of the cell size, at the same height, and is added
                // after the outer one.
                AddTriangle(center, center + corners[i] * 0.8f, center + corners[i + 1] * 0.8f);
                AddTriangleColor(selCor);
            }
        }
    }

    void AddTriangle(Vector3 v1, Vector3 v2, Vector3 v3)
    {
        int vertexIndex = vertices.Count;
        vertices.Add(v1);
        vertices.Add(v2);
        vertices.Add(v3);
        triangles.Add(vertexIndex);
        triangles.Add(vertexIndex + 1);
        triangles.Add(vertexIndex + 2);
    }

    private bool inited = false;
    private Mesh hexMesh;
    private List<Vector3> vertices;
    private List<int> triangles;
    private MeshCollider meshCollider;
    private List<Color> colors;
    public float gap = 0.05f;

    Color selCor = Color.black;
}
