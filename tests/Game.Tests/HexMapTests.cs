using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HexMapTests
    {
        // A 3 x 2 pointy-top grid (outer radius 1) turned to face a 2D camera: cell (x, z) has its centre at world
        // ((x + z/2) * sqrt 3, 1.5 z). Cell (1,0) is painted red and blocked, cell (0,1) painted green; both have
        // blank placeholder sprites.
        const string Grid = @"{""name"": ""HexGrid"", ""components"": [
            {""type"": ""Transform"", ""localEulerAngles"": [-90, 0, 0]},
            {""type"": ""HexGrid"", ""hexMesh"": ""#mesh"",
             ""gridInfo"": {""row"": {""value"": 3}, ""col"": {""value"": 2}, ""outerRadius"": {""value"": 1}, ""scale"": 1, ""vert"": true},
             ""grids"": [{""coor"": 1, ""sprite"": ""@rock"", ""inmoveable"": true, ""color"": [1, 0, 0]},
                         {""coor"": 65536, ""sprite"": ""@grass"", ""color"": [0, 1, 0]}]}],
            ""children"": [{""name"": ""mesh"", ""components"": [{""type"": ""HexMesh""}]}]}";

        static Vector2 Centre(int x, int z) { return new Vector2((x + z * 0.5f) * Mathf.Sqrt(3), 1.5f * z); }

        [Fact]
        public void GridBuildsPaintsBlocksAndSelectsCells()
        {
            World.Run(() =>
            {
                var nav = new GameObject("nav");
                nav.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
                nav.AddComponent<PolyNav2D>();
                var cam = new GameObject("cam") { tag = "MainCamera" };
                cam.AddComponent<Camera>();
                cam.transform.position = new Vector3(0, 0, -10);
                var grid = ((GameObject)Object.Instantiate(AssetLoader.Load(Grid))).GetComponent<HexGrid>();
                grid.Refresh();

                var mesh = grid.hexMesh.GetComponent<MeshFilter>().mesh;
                Assert.Equal(6 * 6 * 3, mesh.triangles.Length);
                Color Colour(int cell) { return mesh.colors[cell * 18]; }
                Assert.Equal(new[] { Color.white, Color.red, Color.white, Color.green, Color.white, Color.white },
                    Enumerable.Range(0, 6).Select(Colour).ToArray());
                Assert.Equal("rock", grid.transform.Find("rock,(1,0)").GetComponent<SpriteRenderer>().sprite.name);
                Assert.Equal("grass", grid.transform.Find("grass,(0,1)").GetComponent<SpriteRenderer>().sprite.name);

                var map = PolyNav2D.current;
                Assert.False(map.PointIsValid(Centre(1, 0)));
                Assert.True(map.PointIsValid(Centre(0, 1)));
                Assert.True(map.PointIsValid(Centre(2, 0)));

                // Painting again: (1,0) is freed and (2,0) blocked; the refreshed nav map follows.
                grid.grids[0] = new HexGridData { coor = 1, sprite = grid.grids[0].sprite, go = grid.grids[0].go, color = Color.red };
                grid.grids.Add(new HexGridData { coor = 2, sprite = grid.grids[0].sprite, inmoveable = true, color = Color.blue });
                grid.Refresh();
                Assert.True(map.PointIsValid(Centre(1, 0)));
                Assert.False(map.PointIsValid(Centre(2, 0)));
                var blocks = grid.transform.Find("colliderObj");
                Assert.Single(blocks.GetComponents<PolygonCollider2D>());

                // A click on cell (2,1) selects it (an inner black hex is drawn), the editor's revert ray unselects it.
                Input.mousePosition = Camera.main.WorldToScreenPoint(Centre(2, 1));
                Input.PressKey(KeyCode.Mouse0);
                PlayerLoop.RunFrame();
                Assert.Equal(new[] { 2 | 1 << 16 }, grid.selecteds);
                Assert.Equal(7 * 6 * 3, mesh.triangles.Length);
                Assert.Equal(Color.black, mesh.colors.Last());
                Assert.Single(blocks.GetComponents<PolygonCollider2D>());
                Assert.True(grid.HandleEditorInput(Camera.main.ScreenPointToRay(Input.mousePosition), true));
                Assert.Empty(grid.selecteds);
                Assert.Equal(6 * 6 * 3, mesh.triangles.Length);

                // A click on another grid just past this one's row edge selects that grid's cell (0,0), none of this one.
                var other = ((GameObject)Object.Instantiate(AssetLoader.Load(Grid))).GetComponent<HexGrid>();
                other.transform.position = new Vector3(3 * Mathf.Sqrt(3), 0, 0);
                other.Refresh();
                Input.mousePosition = Camera.main.WorldToScreenPoint(Centre(3, 0));
                Input.PressKey(KeyCode.Mouse0);
                PlayerLoop.RunFrame();
                Assert.Equal(new[] { 0 }, other.selecteds);
                Assert.Empty(grid.selecteds);
            });
        }
    }
}
