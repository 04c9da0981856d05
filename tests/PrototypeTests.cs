using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The prototype and test scenes, each opened by name with the player's `scene` command.
    public class PrototypeTests
    {
        static void Open(string scene)
        {
            Harness.Boot();
            Assert.True(new Commands().Run("scene " + scene));
            Assert.True(Harness.Logged("[scene] load " + scene));
        }

        static GameObject Find(string name)
        {
            return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Single(g => g.name == name);
        }

        static string[] Children(string name)
        {
            Transform t = Find(name).transform;
            return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray();
        }

        static void Tap(string name, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Commands.Tap(Commands.ScreenPointOf(name));
            }
        }

        [Fact]
        public void PipesFeedEachSplineUpToTheFirstWrongPipeAndBackLoadsMain()
        {
            Open("TestPipes");
            EngineHost.Step();
            Assert.Equal(new[] { "Hot0_0", "Hot0_1" }, Children("HotSpline"));
            Assert.Equal(new[] { "Cold0_0", "Cold0_1" }, Children("ColdSpline"));
            Tap("Pipe2");
            // Pipe1 is wrong but has no cold points, so the cold water runs on to Pipe2.
            Assert.Equal(new[] { "Cold0_0", "Cold0_1", "Cold2_0", "Cold2_1" }, Children("ColdSpline"));
            Assert.Equal(new[] { "Hot0_0", "Hot0_1" }, Children("HotSpline"));
            Assert.Equal(new[] { "Hot1_0", "Hot1_1", "Hot2_0", "Hot2_1" }, Children("SplineCache"));
            Tap("Pipe1", 3);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(new[] { "Hot0_0", "Hot0_1", "Hot1_0", "Hot1_1", "Hot2_0", "Hot2_1" }, Children("HotSpline"));
            Assert.Empty(Children("SplineCache"));
            Assert.Equal(0f, Find("Pipe1").transform.localEulerAngles.z, 2);
            Tap("Pipe1");
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(270f, Find("Pipe1").transform.localEulerAngles.z, 1);
            Assert.Equal(new[] { "Hot0_0", "Hot0_1" }, Children("HotSpline"));
            Tap("BackButton");
            EngineHost.RunSeconds(3f);
            Assert.True(Harness.Logged("[scene] load Main (additive)"));
            Assert.True(Harness.Logged("[scene] unload TestPipes"));
        }

        [Fact]
        public void MowerDrivesToTheTouchCutsGrassAndGoesBackWhenTheTaskEnds()
        {
            Open("TestCutGrass3D");
            GameObject mower = Find("LawnMower");
            Vector3 start = mower.transform.position;
            GameObject[] grass = Enumerable.Range(0, 5).Select(i => Find("Grass" + i)).ToArray();
            var task = Find("CutGrassTask3D").GetComponent<CutGrassTask3D>();
            Assert.False(Find("Canvas").transform.Find("CompleteButton").gameObject.activeSelf);
            Commands.Hold(new Vector2(1400f, 540f), 1f);
            Assert.Equal(start, mower.transform.position);

            Tap("EnableTask");
            Commands.Hold(new Vector2(1400f, 540f), 3f);
            Assert.True(mower.transform.position.x > 3f);
            Assert.All(grass, g => Assert.False(g.activeSelf));
            Assert.True(Find("CompleteButton").activeInHierarchy);
            Tap("CompleteButton");
            Assert.Equal(start, mower.transform.position);
            Assert.True(task.completed);
            Assert.False(task.enabled);
        }

        [Fact]
        public void PaintCubePaintsABlackTexelAtTheTouchedUV()
        {
            Open("TestPaintCube");
            var tex = (Texture2D)Find("Cube").GetComponent<Renderer>().material.mainTexture;
            Assert.Equal(128, tex.width);
            Commands.Tap(new Vector2(100f, 100f));
            Assert.DoesNotContain(Color.black, tex.GetPixels());
            Commands.Tap(new Vector2(960f, 540f));
            Assert.Equal(Color.black, tex.GetPixel(64, 64));
            Assert.Single(tex.GetPixels(), c => c == Color.black);
        }

        [Fact]
        public void PropDraggedOntoTheBoardIsParentedAndOneDroppedOffItIsDestroyed()
        {
            Open("TestSpinBoard");
            EngineHost.Step();
            Assert.Contains(Graphics.Draws, d => d.StartsWith("Blit wood -> "));
            Assert.IsType<RenderTexture>(Find("SpinBoard").GetComponent<Renderer>().material.mainTexture);
            // The spawner sits right of and below the board, so this drag moves towards the screen origin.
            Commands.Drag(Commands.ScreenPointOf("PropSpawner"), new Vector2(960f, 540f), 0.5f);
            Assert.Equal(new[] { "DummyProp(Clone)" }, Children("SpinBoard"));
            Commands.Drag(Commands.ScreenPointOf("PropSpawner"), new Vector2(200f, 200f), 0.5f);
            EngineHost.Step();
            Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("DummyProp")));
        }
    }
}
