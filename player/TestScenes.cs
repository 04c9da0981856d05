/*
 * Builds each test scene in code: each public method creates one scene's objects, fills in the
 * fields its script needs, and adds canvas buttons or a toggle that call into that script. Every
 * scene builder calls Frame first, which adds an event system and an audio controller and returns
 * a camera at ten units back on z. Many scenes then move that camera or pass it on as the touch or
 * task camera. Box, Points, Drive and Path are shared helpers for collider boxes, anchor pairs,
 * animated vehicles and anchor-chain splines.
 */
using Pixelplacement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    // The prototype and test scenes: each held one script's job in the editor, opened by name (`scene NAME`).
    public static class TestScenes
    {
        static Camera Frame()
        {
            // The EventSystem is what lets the canvas buttons and toggles built later in each
            // scene receive pointer input.
            Player.Build.Add<EventSystem>("EventSystem");
            Player.Build.Add<AudioController>("AudioController");
            return Player.Build.Camera("Main Camera", new Vector3(0f, 0f, -10f), true);
        }

        /// <summary>
        /// The size goes only to the box collider and the transform keeps its scale, so hits and
        /// triggers use the given size while the renderer is not stretched.
        /// </summary>
        static GameObject Box(string name, Vector3 position, Vector3 size, Transform parent = null)
        {
            GameObject go = Player.Build.Go(name, parent, typeof(BoxCollider), typeof(MeshRenderer));
            go.transform.position = position;
            go.GetComponent<BoxCollider>().size = size;
            return go;
        }

        // Three pipes (start indices 0, 1, 3); the middle one has hot points only. Points start in the spline cache.
        public static void Pipes()
        {
            Camera camera = Frame();
            var task = Player.Build.Add<FixPipesTask>("FixPipesTask");
            task.waterSplines = new[] { Player.Build.Add<Spline>("HotSpline"), Player.Build.Add<Spline>("ColdSpline") };
            task.splineCache = Player.Build.Go("SplineCache").transform;
            int[] starts = { 0, 1, 3 };
            task.spinPipes = new SpinPipe[3];
            task.pipeControlPoints = new PipeControlPoints[3];
            for (int i = 0; i < 3; i++)
            {
                // With i = 0, 1 and 2, the pipes sit at x = -3, 0 and 3, each with a 2-unit
                // collider.
                GameObject pipe = Box("Pipe" + i, new Vector3(-3f + 3f * i, 0f, 0f), Vector3.one * 2f);
                task.spinPipes[i] = pipe.AddComponent<SpinPipe>();
                task.spinPipes[i].touchCamera = camera;
                task.spinPipes[i].startIndex = starts[i];
                task.pipeControlPoints[i] = pipe.AddComponent<PipeControlPoints>();
                // Anchors are made under the spline cache rather than under the pipe: hot ones 0.5
                // above the pipe centre, cold ones 0.5 below.
                task.pipeControlPoints[i].hotPipePoints = Points("Hot" + i, task.splineCache, pipe.transform.position + Vector3.up * 0.5f);
                // Pipe 1 gets an empty array rather than null, so its cold points read as zero
                // points instead of a missing array.
                task.pipeControlPoints[i].coldPipePoints = i == 1 ? new Transform[0] : Points("Cold" + i, task.splineCache, pipe.transform.position + Vector3.down * 0.5f);
            }
            Transform canvas = Player.Build.Canvas("Canvas").transform;
            Player.Build.Button("BackButton", canvas, new Vector2(-800f, 440f), task.BackButtonPressed);
        }

        /// <summary>
        /// Makes two anchors named NAME_0 and NAME_1, half a unit left and right of the given
        /// point. For at = (0, 0.5, 0), j = 0 gives (-0.5, 0.5, 0) and j = 1 gives (0.5, 0.5, 0).
        /// </summary>
        static Transform[] Points(string name, Transform cache, Vector3 at)
        {
            var points = new Transform[2];
            for (int j = 0; j < 2; j++)
            {
                points[j] = Player.Build.Add<SplineAnchor>(name + "_" + j, cache).transform;
                points[j].position = at + Vector3.right * (j - 0.5f);
            }
            return points;
        }

        // A lawn seen from above with a row of grass and the cutting mower at its edge; the task is off at start,
        // as GameScreen.Start leaves every task. "EnableTask" begins it, the complete button completes it.
        public static void CutGrass3D()
        {
            Camera camera = Frame();
            // Ten units up and pitched 90 degrees, the camera looks straight down on the lawn,
            // which lies flat in x-z at y = 0.
            camera.transform.position = new Vector3(0f, 10f, 0f);
            camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            GameObject lawn = Box("Lawn", Vector3.zero, new Vector3(10f, 0.1f, 10f));
            GameObject mowerGo = Box("LawnMower", new Vector3(-4f, 0.3f, 0f), new Vector3(0.6f, 0.5f, 0.6f));
            // The mower's collider is a trigger and starts disabled. The kinematic body lets
            // trigger events fire against the grass boxes without physics pushing the mower.
            mowerGo.GetComponent<BoxCollider>().isTrigger = true;
            mowerGo.GetComponent<BoxCollider>().enabled = false;
            mowerGo.AddComponent<Rigidbody>().isKinematic = true;
            var mower = mowerGo.AddComponent<LawnMowerCut3D>();
            mower.maxSpeed = 3f;
            mower.acceleration = 3f;
            mower.turnSpeed = 360f;
            mower.enabled = false;
            var test = lawn.AddComponent<TEST_CutGrass3D>();
            test.mower = mower;
            test.paintCamera = camera;
            for (int i = 0; i < 5; i++)
            {
                // Five grass boxes from x = -2 to 2, one unit apart on the mower's row at z = 0.
                Box("Grass" + i, new Vector3(-2f + i, 0.3f, 0f), new Vector3(0.3f, 0.3f, 0.3f)).tag = "Grass";
            }
            Transform canvas = Player.Build.Canvas("Canvas").transform;
            var screen = Player.Build.Stretch("GameScreen", canvas).gameObject.AddComponent<GameScreen>();
            // A disabled behaviour gets no Start call until it is enabled, so the screen stays
            // idle along with the disabled task and mower.
            screen.enabled = false;
            var task = Player.Build.Add<CutGrassTask3D>("CutGrassTask3D");
            task.lawnMower = mower;
            task.parentGame = screen;
            task.taskCamera = camera;
            task.enabled = false;
            screen.completeButton = Player.Build.Button("CompleteButton", canvas, new Vector2(800f, -440f), task.Complete);
            Player.Build.Button("EnableTask", canvas, new Vector2(-800f, -440f), task.Enable);
        }

        // A cube with a mesh collider in front of the main camera.
        public static void PaintCube()
        {
            Frame();
            // The cube is scaled by 4 through its transform, and that scale also applies to the
            // mesh collider.
            GameObject cube = Player.Build.Go("Cube", null, typeof(MeshCollider), typeof(MeshRenderer));
            cube.transform.localScale = Vector3.one * 4f;
            cube.AddComponent<TEST_PaintCube>();
        }

        // The board at the centre, the prop spawner to its right carrying the dummy prop.
        public static void SpinBoard()
        {
            Camera camera = Frame();
            // The board carries a 3D BoxCollider next to a Rigidbody2D; the 2D body is made
            // kinematic below.
            GameObject board = Player.Build.Go("SpinBoard", null, typeof(BoxCollider), typeof(MeshRenderer), typeof(Rigidbody2D));
            var spin = board.AddComponent<TEST_SpinBoard>();
            spin.touchCamera = camera;
            spin.targetRenderer = board.GetComponent<MeshRenderer>();
            spin.targetRigidbody2d = board.GetComponent<Rigidbody2D>();
            spin.targetCollider = board.GetComponent<Collider>();
            // Both textures are new, named, square textures (256 and 32 pixels); no image is
            // loaded into them.
            spin.baseWoodTexture = new Texture2D(256, 256) { name = "wood" };
            spin.brushTexture = new Texture2D(32, 32) { name = "brush" };
            spin.targetRigidbody2d.isKinematic = true;
            GameObject spawner = Box("PropSpawner", new Vector3(3f, -2f, 0f), Vector3.one);
            var props = spawner.AddComponent<TEST_PropSpawner>();
            props.board = spin;
            props.touchCamera = camera;
            // The dummy prop is made under the spawner's transform.
            props.dummyProp = Player.Build.Go("DummyProp", spawner.transform).transform;
            // The toggle's onValueChanged passes each new bool to SetRotate.
            Player.Build.Rect("RotateToggle", Player.Build.Canvas("Canvas").transform, new Vector2(-800f, 440f), new Vector2(80f, 80f), typeof(Image)).gameObject.AddComponent<Toggle>().onValueChanged.AddListener(spin.SetRotate);
        }

        // The pie base (its pivot at the centre) seen from 0.5 above; blobs go under the holder.
        public static void PieTopping()
        {
            Camera camera = Frame();
            // Half a unit up and pitched 90 degrees, the camera looks straight down at the 0.4 by
            // 0.01 by 0.4 base, whose collider becomes the base plane.
            camera.transform.position = new Vector3(0f, 0.5f, 0f);
            camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            var topping = Player.Build.Add<PieTopping>("PieTopping");
            topping.touchCamera = camera;
            topping.basePlane = Box("PieBase", Vector3.zero, new Vector3(0.4f, 0.01f, 0.4f)).GetComponent<Collider>();
            topping.blobHolder = Player.Build.Go("BlobHolder").transform;
            topping.dummyBlob = Player.Build.Go("Blob", null, typeof(MeshRenderer)).transform;
            Player.Build.Button("ClearButton", Player.Build.Canvas("Canvas").transform, new Vector2(-800f, 440f), topping.ClearPie);
        }

        // The rocket at the centre of its 60 by 40 world-bounds box, the main camera as the task camera; the
        // task runs from the start as an enabled component.
        public static void RocketFlying()
        {
            var task = Player.Build.Add<RocketFlyingTask>("RocketFlyingTask");
            task.taskCamera = Frame();
            // The box is centred on the origin, so it spans x from -30 to 30 and y from -20 to 20,
            // with a depth of 1.
            task.worldBounds = Box("WorldBounds", Vector3.zero, new Vector3(60f, 40f, 1f)).GetComponent<BoxCollider>();
            task.rocket = Player.Build.Fill(Player.Build.Go("Rocket", null, typeof(Rigidbody2D)).AddComponent<Rocket>());
            // A gravity scale of zero keeps Physics2D gravity from pulling the rocket.
            task.rocket.GetComponent<Rigidbody2D>().gravityScale = 0f;
            Player.Build.Button("BackButton", Player.Build.Canvas("Canvas").transform, new Vector2(-800f, 440f), task.BackButtonPressed);
        }

        // A plane and a truck, each with its drive animator and one path; their context-menu action drives them.
        public static void RCVehicles()
        {
            Camera camera = Frame();
            // The camera sits 8 back and 6 up, pitched 35 degrees down toward both paths.
            camera.transform.position = new Vector3(0f, 6f, -8f);
            camera.transform.rotation = Quaternion.Euler(35f, 0f, 0f);
            var plane = Player.Build.Add<RCPlane>("RCPlane");
            plane.animator = Drive(plane.gameObject);
            // Each path is a three-anchor spline. The plane's path runs from x = -4 to 4 through a
            // point 3 up and 3 forward, while the truck's stays at y = 0.
            plane.splinePaths = new[] { Path("PlanePath", new Vector3(-4f, 2f, 0f), new Vector3(0f, 3f, 3f), new Vector3(4f, 2f, 0f)) };
            var truck = Player.Build.Add<RCTruck>("RCTruck");
            truck.animator = Drive(truck.gameObject);
            truck.splinePaths = new[] { Path("TruckPath", new Vector3(-3f, 0f, -2f), new Vector3(0f, 0f, -1f), new Vector3(3f, 0f, -2f)) };
        }

        static Animator Drive(GameObject go)
        {
            go.AddComponent<MeshRenderer>();
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController("rc_vehicle", "drive");
            return animator;
        }

        static Spline Path(string name, params Vector3[] points)
        {
            var spline = Player.Build.Add<Spline>(name);
            // Anchors are created in argument order as children of the spline, each named Anchor,
            // and each is moved to its world position after creation.
            foreach (Vector3 p in points)
            {
                Player.Build.Add<SplineAnchor>("Anchor", spline.transform).transform.position = p;
            }
            return spline;
        }

        // The party cutscene's test scene: its back button.
        public static void PartyCutscene()
        {
            Frame();
            var test = Player.Build.Add<PartyCutsceneTest>("PartyCutsceneTest");
            Transform canvas = Player.Build.Canvas("Canvas").transform;
            Player.Build.Button("BackButton", canvas, new Vector2(-800f, 440f), test.BackButtonPressed);
        }

        // A line of TMP text in the middle of the screen that shakes.
        public static void TextShake()
        {
            Frame();
            Transform canvas = Player.Build.Canvas("Canvas").transform;
            // A 1200 by 200 rect at the canvas centre holding a TextMeshProUGUI.
            var text = Player.Build.Rect("ShakeText", canvas, Vector2.zero, new Vector2(1200f, 200f), typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
            text.fontSize = 80f;
            text.text = "Shake it up";
            text.gameObject.AddComponent<TMPro.Examples.VertexShakeB>();
        }
    }
}
