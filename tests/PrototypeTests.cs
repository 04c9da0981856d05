/*
 * Drives the prototype and test scenes through the player's command layer and checks what they
 * leave behind. Each test starts from Harness.Boot, either through Open (which also runs the
 * `scene` command and requires its load line in the log), through Party, or directly. Input goes
 * through Commands or EngineHost.SetMouse. Time advances through EngineHost.Step and RunSeconds
 * and through the durations given to holds and drags, so each assertion reads state at a known
 * simulated time. Results come from the hierarchy via Find and Children, from components, and from
 * lines recorded by Harness or EngineHost.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The prototype and test scenes, each opened by name with the player's `scene` command.
    public class PrototypeTests
    {
        /// <summary>
        /// Requires both that the command reports success and that the load line was logged, so a
        /// wrong scene name fails here rather than at a later Find.
        /// </summary>
        static void Open(string scene)
        {
            Harness.Boot();
            Assert.True(new Commands().Run("scene " + scene));
            Assert.True(Harness.Logged("[scene] load " + scene));
        }

        /// <summary>
        /// Searches every Transform the engine reports and needs exactly one object with the name:
        /// Single throws on none and on duplicates, so names passed in must be unique across the
        /// loaded scenes.
        /// </summary>
        static GameObject Find(string name)
        {
            return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Single(g => g.name == name);
        }

        /// <summary>
        /// Lists direct children only, in sibling order, and grandchildren are not seen; the tests
        /// compare these arrays with Assert.Equal, so both membership and order are checked.
        /// </summary>
        static string[] Children(string name)
        {
            Transform t = Find(name).transform;
            return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray();
        }

        /// <summary>
        /// Taps are sent back to back with no time run between them, and the object's screen point
        /// is looked up afresh for each one.
        /// </summary>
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
            // One frame lets the scene build its splines before they are read; at that point each
            // spline holds only Pipe0's two points.
            EngineHost.Step();
            Assert.Equal(new[] { "Hot0_0", "Hot0_1" }, Children("HotSpline"));
            Assert.Equal(new[] { "Cold0_0", "Cold0_1" }, Children("ColdSpline"));
            Tap("Pipe2");
            // Pipe1 is wrong but has no cold points, so the cold water runs on to Pipe2.
            Assert.Equal(new[] { "Cold0_0", "Cold0_1", "Cold2_0", "Cold2_1" }, Children("ColdSpline"));
            Assert.Equal(new[] { "Hot0_0", "Hot0_1" }, Children("HotSpline"));
            // Points that cannot be joined wait under SplineCache rather than being dropped:
            // Pipe1's hot points and those of Pipe2 behind it sit there while the cold spline has
            // already reached Pipe2.
            Assert.Equal(new[] { "Hot1_0", "Hot1_1", "Hot2_0", "Hot2_1" }, Children("SplineCache"));
            // Three more taps bring Pipe1 to z = 0. The half second lets the turn settle before
            // the angle and splines are read, and by then every cached point has moved into
            // HotSpline in pipe order.
            Tap("Pipe1", 3);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(new[] { "Hot0_0", "Hot0_1", "Hot1_0", "Hot1_1", "Hot2_0", "Hot2_1" }, Children("HotSpline"));
            Assert.Empty(Children("SplineCache"));
            Assert.Equal(0f, Find("Pipe1").transform.localEulerAngles.z, 2);
            Tap("Pipe1");
            EngineHost.RunSeconds(0.5f);
            // One more tap from 0 leaves 270, a quarter turn the other way reported in the 0 to
            // 360 range, and the hot spline falls back to Pipe0's points alone.
            Assert.Equal(270f, Find("Pipe1").transform.localEulerAngles.z, 1);
            Assert.Equal(new[] { "Hot0_0", "Hot0_1" }, Children("HotSpline"));
            Tap("BackButton");
            // The back transition gets three seconds; the log must then show Main loaded
            // additively and the test scene unloaded.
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
            // The button is reached through its Canvas parent's Transform.Find and must start
            // inactive.
            Assert.False(Find("Canvas").transform.Find("CompleteButton").gameObject.activeSelf);
            // Holding before the task is enabled must leave the mower exactly where it started.
            Commands.Hold(new Vector2(1400f, 540f), 1f);
            Assert.Equal(start, mower.transform.position);

            Tap("EnableTask");
            // With the task enabled, three seconds of holding at the same point drive the mower
            // past x = 3. They must also deactivate all five grass objects and bring up
            // CompleteButton.
            Commands.Hold(new Vector2(1400f, 540f), 3f);
            Assert.True(mower.transform.position.x > 3f);
            Assert.All(grass, g => Assert.False(g.activeSelf));
            Assert.True(Find("CompleteButton").activeInHierarchy);
            // Completing puts the mower back exactly at its start, marks the task completed and
            // disables the component.
            Tap("CompleteButton");
            Assert.Equal(start, mower.transform.position);
            Assert.True(task.completed);
            Assert.False(task.enabled);
        }

        [Fact]
        public void PaintCubePaintsABlackTexelAtTheTouchedUV()
        {
            Open("TestPaintCube");
            // The cast fails the test unless the cube's material carries a Texture2D, and that
            // texture must be 128 wide.
            var tex = (Texture2D)Find("Cube").GetComponent<Renderer>().material.mainTexture;
            Assert.Equal(128, tex.width);
            // A tap away from the cube must paint nothing: no texel of the whole texture may be
            // black.
            Commands.Tap(new Vector2(100f, 100f));
            Assert.DoesNotContain(Color.black, tex.GetPixels());
            // A tap at 960, 540 is expected at UV 0.5, 0.5, and 0.5 × 128 = 64 gives texel 64, 64;
            // exactly one texel may turn black.
            Commands.Tap(new Vector2(960f, 540f));
            Assert.Equal(Color.black, tex.GetPixel(64, 64));
            Assert.Single(tex.GetPixels(), c => c == Color.black);
        }

        [Fact]
        public void PropDraggedOntoTheBoardIsParentedAndOneDroppedOffItIsDestroyed()
        {
            Open("TestSpinBoard");
            // After one frame a Blit from the wood texture must be recorded and the board's
            // material must show a RenderTexture.
            EngineHost.Step();
            Assert.Contains(Graphics.Draws, d => d.StartsWith("Blit wood -> "));
            Assert.IsType<RenderTexture>(Find("SpinBoard").GetComponent<Renderer>().material.mainTexture);
            // The spawner sits right of and below the board, so this drag moves towards the screen origin.
            Commands.Drag(Commands.ScreenPointOf("PropSpawner"), new Vector2(960f, 540f), 0.5f);
            // Dropped on the board, the spawned clone becomes SpinBoard's one and only direct
            // child.
            Assert.Equal(new[] { "DummyProp(Clone)" }, Children("SpinBoard"));
            Commands.Drag(Commands.ScreenPointOf("PropSpawner"), new Vector2(200f, 200f), 0.5f);
            EngineHost.Step();
            // The second drop ends off the board. After one more frame the count is taken by name
            // prefix over the whole scene, not only the board's children.
            Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("DummyProp")));
        }

        [Fact]
        public void TheRotateToggleSpinsTheBoardAndStopsIt()
        {
            Open("TestSpinBoard");
            Transform board = Find("SpinBoard").transform;
            Tap("RotateToggle");
            EngineHost.RunSeconds(1f);
            // One second of spin must leave the board's z angle between 90 and 110 degrees. The
            // second tap stops it, and the angle must then stay exactly the same for half a
            // second.
            Assert.InRange(board.eulerAngles.z, 90f, 110f);
            Tap("RotateToggle");
            float z = board.eulerAngles.z;
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(z, board.eulerAngles.z);
        }

        [Fact]
        public void PieToppingFillsTheDragWithBlobsInsideThePieAndStacksATouchedBlob()
        {
            Open("TestPieTopping");
            var pie = Find("PieTopping").GetComponent<PieTopping>();
            // Three frames of about 0.036 each: the trail fills each with three blobs.
            Commands.Drag(new Vector2(960f, 540f), new Vector2(1160f, 540f), 0.1f);
            // GetComponentsInChildren includes the holder's own Transform first, which Skip(1)
            // drops; deeper descendants would be counted too.
            Transform[] blobs = Find("BlobHolder").GetComponentsInChildren<Transform>().Skip(1).ToArray();
            // Three frames of three blobs give nine, so one blob beyond those is expected as well,
            // ten in all.
            Assert.Equal(10, blobs.Length);
            // Each blob's world distance from the origin must be below pieRadius.
            Assert.All(blobs, b => Assert.True(b.position.magnitude < pie.pieRadius));
            float[] xs = blobs.Select(b => b.position.x).OrderBy(x => x).ToArray();
            // Sorted x positions are paired with their predecessors to give each neighbouring gap.
            // For xs 0, 0.011 and 0.022 the gaps are 0.011 and 0.011, and every gap must lie
            // between 0.01 and 0.0125, so the blobs are evenly spaced with none doubled up.
            Assert.All(xs.Skip(1).Zip(xs, (a, b) => a - b), gap => Assert.InRange(gap, 0.01f, 0.0125f));
            // blobs[0] is the first child, the one the tap at the stroke's start point is expected
            // to touch; its local height is saved to measure one lift step.
            float y = blobs[0].localPosition.y;
            Commands.Tap(new Vector2(960f, 540f));
            EngineHost.RunSeconds(0.3f);
            // The tap must add no blob and must raise the touched one by exactly one step, maxLift
            // / liftSteps.
            Assert.Equal(blobs.Length, Find("BlobHolder").transform.childCount);
            Assert.Equal(y + pie.maxLift / pie.liftSteps, blobs[0].localPosition.y, 4);
            // A stroke well away from the pie must add no blob.
            Commands.Drag(new Vector2(100f, 100f), new Vector2(300f, 100f), 0.5f);
            Assert.Equal(blobs.Length, Find("BlobHolder").transform.childCount);
        }

        [Fact]
        public void ClearEmptiesThePieAndANewStrokeDrawsAgain()
        {
            Open("TestPieTopping");
            Transform holder = Find("BlobHolder").transform;
            Commands.Drag(new Vector2(960f, 540f), new Vector2(1160f, 540f), 0.1f);
            Assert.NotEqual(0, holder.childCount);
            // Clear removes every blob with no time run. A new stroke on another row must draw
            // again, so clearing does not leave drawing off.
            Tap("ClearButton");
            Assert.Equal(0, holder.childCount);
            Commands.Drag(new Vector2(960f, 600f), new Vector2(1160f, 600f), 0.1f);
            Assert.NotEqual(0, holder.childCount);
        }

        [Fact]
        public void RemoteControlVehiclesDriveTheirPathFromTheContextMenu()
        {
            Open("TestRCVehicles");
            Transform plane = Find("RCPlane").transform, truck = Find("RCTruck").transform;
            var commands = new Commands();
            // The `menu` command invokes PlayMoveAlongPath on each vehicle, and the plane's drive
            // flag is set before any time runs.
            commands.Run("menu RCPlane PlayMoveAlongPath");
            commands.Run("menu RCTruck PlayMoveAlongPath");
            Assert.True(plane.GetComponent<Animator>().GetBool("drive"));
            // Times add up. At 4 s the plane is near (0, 3, 3) while the truck still drives; at
            // 5.2 s the truck has stopped at (3, 0, −2); at 8.2 s the plane stops at (4, 2, 0).
            // Each drive flag goes false when its path ends.
            EngineHost.RunSeconds(4f);
            Assert.Equal(new Vector3(0f, 3f, 3f), plane.position, new VectorNear(0.1f));
            Assert.True(truck.GetComponent<Animator>().GetBool("drive"));
            EngineHost.RunSeconds(1.2f);
            Assert.Equal(new Vector3(3f, 0f, -2f), truck.position, new VectorNear(0.05f));
            Assert.False(truck.GetComponent<Animator>().GetBool("drive"));
            Assert.True(plane.GetComponent<Animator>().GetBool("drive"));
            EngineHost.RunSeconds(3f);
            Assert.Equal(new Vector3(4f, 2f, 0f), plane.position, new VectorNear(0.05f));
            Assert.False(plane.GetComponent<Animator>().GetBool("drive"));
        }

        [Fact]
        public void PartyCutsceneTestBackButtonLoadsMain()
        {
            Open("TestPartyCutscene");
            Tap("BackButton");
            EngineHost.RunSeconds(3f);
            Assert.True(Harness.Logged("[scene] load Main (additive)"));
            Assert.True(Harness.Logged("[scene] unload TestPartyCutscene"));
        }

        [Fact]
        public void TextShakeScalesEachGlyphAndTiltsTheLineEveryTenthOfASecond()
        {
            Open("TestTextShake");
            EngineHost.RunSeconds(0.2f);
            // meshInfo[0].vertices are read as the glyph positions before shaking, and
            // mesh.mesh.vertices as those shown after 0.2 s.
            TMPro.TMP_MeshInfo mesh = Find("ShakeText").GetComponent<TMPro.TMP_Text>().textInfo.meshInfo[0];
            Vector3[] source = mesh.vertices, shaken = mesh.mesh.vertices;
            // 36 vertices are nine quads of four.
            Assert.Equal(36, source.Length);
            var scales = new float[9];
            var tilts = new float[9];
            for (int q = 0; q < 9; q++)
            {
                // For each quad, the vector from vertex 0 to vertex 3 is taken before and after
                // shaking. The length ratio is that glyph's scale, and the angle of the after
                // vector is the tilt; a 10 unit edge shown as 10.3 gives 1.03.
                Vector3 a = source[q * 4 + 3] - source[q * 4], b = shaken[q * 4 + 3] - shaken[q * 4];
                scales[q] = b.magnitude / a.magnitude;
                tilts[q] = Mathf.Atan2(b.y, b.x) * Mathf.Rad2Deg;
            }
            // Each scale stays within ±5%, and more than four distinct values among nine show that
            // the glyphs get their own factors. Every tilt equals tilts[0] to three places within
            // a quarter degree, so the whole line tilts as one.
            Assert.All(scales, f => Assert.InRange(f, 0.95f, 1.05f));
            Assert.True(scales.Distinct().Count() > 4);
            Assert.All(tilts, t => Assert.InRange(t, -0.25f, 0.25f));
            Assert.All(tilts, t => Assert.Equal(tilts[0], t, 3));
            // A tenth of a second later the shown vertices must differ from those read earlier.
            EngineHost.RunSeconds(0.1f);
            Assert.NotEqual(shaken, mesh.mesh.vertices);
        }

        static PartyScreen Party()
        {
            // Boots with seen_gdpr_popup stored as 1 and the cutscene skipped, then loads Party
            // directly instead of through the `scene` command and gives it one second.
            Harness.Boot(1, ("seen_gdpr_popup", 1));
            GameConfig.skipCutscene = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Party");
            EngineHost.RunSeconds(1f);
            return Object.FindObjectOfType<PartyScreen>();
        }

        [Fact]
        public void HintHandHidesAtTheEndOfItsScaleOutAndTheCompleteButtonPulses()
        {
            PartyScreen screen = Party();
            new Commands().Run("tap DJBooth");
            EngineHost.RunSeconds(2f);
            // The hand of the first task's helper must be showing two seconds after the DJ booth
            // is tapped through the command layer.
            GameObject hand = screen.tasks[0].handHelper.handAnimator.gameObject;
            Assert.True(hand.activeSelf);
            Vector2 handle = Commands.ScreenPointOf("Handle1");
            EngineHost.SetMouse(handle, true);
            // The handle is pressed and then, each frame, moved 10 pixels further along negative y
            // until the log shows the hand's scale_out state.
            for (int i = 1; !Harness.Logged("[animator] Hand scale_out"); i++)
            {
                EngineHost.SetMouse(handle - new Vector2(0f, 10f * i), true);
                EngineHost.Step();
            }
            EngineHost.SetMouse(handle, false);
            EngineHost.RunSeconds(0.4f);
            // After release the hand is still active at 0.4 s and gone by 0.55 s, so it hides when
            // scale_out ends rather than when the drag ends.
            Assert.True(hand.activeSelf);
            EngineHost.RunSeconds(0.15f);
            Assert.False(hand.activeSelf);

            Transform complete = screen.completeButton.transform;
            EngineHost.RunSeconds(2f);
            Assert.True(complete.gameObject.activeInHierarchy);
            // Sixty frames sample the button's pulse. Its largest x scale must fall between 1.09
            // and 1.31, and tapping it must snap the scale back to exactly one.
            float max = 0f;
            for (int i = 0; i < 60; i++)
            {
                EngineHost.Step();
                max = Mathf.Max(max, complete.localScale.x);
            }
            Assert.InRange(max, 1.09f, 1.31f);
            Tap("CompleteButton");
            Assert.Equal(Vector3.one, complete.localScale);
        }

        [Fact]
        public void PartySceneryStartsOutOfStepAndAnswersTaps()
        {
            PartyScreen screen = Party();
            EngineHost.RunSeconds(3f);
            Commands.Drag(Commands.ScreenPointOf("PumpBalloonArea"), new Vector2(700f, 750f), 0.5f);
            EngineHost.RunSeconds(2.5f);
            // There must be two balloons whose animators' steppedTime lies in [0.001, 1] and
            // differs, so they do not play in step.
            float[] starts = Object.FindObjectsOfType<PartyBalloon>().Select(b => b.GetComponent<Animator>().steppedTime).ToArray();
            Assert.Equal(2, starts.Length);
            Assert.All(starts, t => Assert.InRange(t, 0.001f, 1f));
            Assert.NotEqual(starts[0], starts[1]);

            var plant = Find("HangingPlant").GetComponent<TapToScaleObject>();
            // A tap on the plant must play bush_tap and start its tapPS particles with no time
            // run.
            Tap("HangingPlant");
            Assert.True(Harness.Logged("[audio] play bush_tap"));
            Assert.True(plant.tapPS.isPlaying);
            Transform globe = Find("Globe").transform;
            Tap("Globe");
            EngineHost.RunSeconds(0.2f);
            Assert.True(Harness.Logged("[audio] play prop_tap"));
            // 0.2 s after its tap, the globe's y angle must be at least 20 degrees off rest either
            // way. 0.6 s later DeltaAngle maps it into −180..180, so a rest angle such as 359.97
            // reads as −0.03 and passes as 0.
            Assert.InRange(globe.eulerAngles.y, 20f, 340f);
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, globe.eulerAngles.y), 1);

            var back = screen.backButton;
            Assert.IsType<MultiImageButton>(back);
            EngineHost.SetMouse(Commands.ScreenPointOf("BackButton"), true);
            EngineHost.RunSeconds(0.3f);
            // While pressed for 0.3 s, every Graphic under the button, exactly three of them, must
            // show the pressed colour, so the tint reaches each image.
            Assert.All(back.GetComponentsInChildren<UnityEngine.UI.Graphic>(), g => Assert.Equal(back.colors.pressedColor, g.canvasRenderer.GetColor()));
            Assert.Equal(3, back.GetComponentsInChildren<UnityEngine.UI.Graphic>().Length);
        }

        [Fact]
        public void ShipWaterRipplesFromItsAnimationEventAndResets()
        {
            Harness.Boot();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Ship");
            // After a plain boot the times add up. At 1.5 s each ripple sprite must be grown and
            // partly transparent, at 4.5 s all are reset to zero scale and full alpha, and at 6.5
            // s they ripple again.
            EngineHost.RunSeconds(1.5f);
            SpriteRenderer[] ripples = Find("WaterRipple").GetComponentsInChildren<SpriteRenderer>();
            Assert.All(ripples, r => Assert.True(r.transform.localScale.x > 0.1f && r.color.a < 1f));
            EngineHost.RunSeconds(3f);
            Assert.All(ripples, r => Assert.True(r.transform.localScale == Vector3.zero && r.color.a == 1f));
            EngineHost.RunSeconds(2f);
            Assert.All(ripples, r => Assert.True(r.transform.localScale.x > 0.1f && r.color.a < 1f));
        }

        /// <summary>
        /// Two vectors count as equal when their distance is at most the tolerance; with 0.1, (0,
        /// 3, 3) and (0.05, 3, 2.95) are about 0.071 apart and match.
        /// </summary>
        class VectorNear : System.Collections.Generic.IEqualityComparer<Vector3>
        {
            readonly float tolerance;

            public VectorNear(float tolerance)
            {
                this.tolerance = tolerance;
            }

            public bool Equals(Vector3 a, Vector3 b)
            {
                return Vector3.Distance(a, b) <= tolerance;
            }

            public int GetHashCode(Vector3 v)
            {
                // One constant hash means hashing never separates two near vectors, so Equals
                // alone decides.
                return 0;
            }
        }
    }
}
