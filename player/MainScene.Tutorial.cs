/*
 * Builds the tutorial screen's world in code and stores every piece on the TutorialScreen. The
 * pieces are a separate camera and world root, a horizontal scroll view that hands its changes to
 * a CameraCanvasScroller, the floor and wall colliders, and a touch plane for the picker. It then
 * adds the character, cross, logo, balloon and three hint splines, and finally deactivates the
 * screen. One CameraCanvasScroller instance is shared by the tutorial, the walls controller and
 * the picker. The helpers share a static outfit prefab array that is built on first use, and each
 * HappoModel call gives its instance a new animator controller from HappoController.
 */
using System;
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The Main scene's tutorial screen: the character, the cross, the balloon and the scrolling camera.
    public static partial class MainScene
    {
        /// <summary>
        /// Build calls this after the ScreenManager already holds the screen, so only the screen's
        /// fields are filled here. Every object goes under the new world root, the screen's own
        /// canvas or the camera.
        /// </summary>
        static void Tutorial(TutorialScreen tutorial)
        {
            // The screen is a world object at the origin: SetupHappo parents the character to it.
            tutorial.transform.SetParent(null, false);
            tutorial.transform.position = Vector3.zero;
            // Everything physical hangs from this root, which is handed to the screen as
            // tutorialWorldRoot.
            Transform world = Player.Build.Go("Tutorial World").transform;
            tutorial.tutorialWorldRoot = world.gameObject;
            // The camera sits 4 units back and 0.6 up, under the world root. A depth of 1 makes it
            // render after any camera of lower depth.
            Camera camera = Player.Build.Camera("Tutorial Camera", new Vector3(0f, 0.6f, -4f), false, world);
            camera.depth = 1;

            Transform canvas = Player.Build.Canvas("Tutorial Canvas", tutorial.transform, 1).transform;
            var scroller = Player.Build.Stretch("CameraScroller", canvas).gameObject.AddComponent<CameraScrollRect>();
            scroller.viewport = Player.Build.Stretch("Viewport", scroller.transform, typeof(Image));
            // The content is 3840 by 1080 and is pivoted and anchored at its left middle. A zero
            // anchoredPosition therefore lines its left edge up with the viewport's, and the drag
            // runs rightwards.
            scroller.content = Player.Build.Rect("Content", scroller.viewport, Vector2.zero, new Vector2(3840f, 1080f));
            scroller.content.anchorMin = scroller.content.anchorMax = scroller.content.pivot = new Vector2(0f, 0.5f);
            scroller.content.anchoredPosition = Vector2.zero;
            scroller.horizontal = true;
            scroller.vertical = false;
            // Clamped stops the content from being pulled past its ends, so the scroll position
            // cannot overshoot.
            scroller.movementType = ScrollRect.MovementType.Clamped;
            var cameraScroller = scroller.gameObject.AddComponent<CameraCanvasScroller>();
            cameraScroller.scrollCamera = camera;
            cameraScroller.scrollRect = scroller;
            // These bounds give the camera scroller a 16 unit x range, from -4 to 12.
            cameraScroller.minPosX = -4f;
            cameraScroller.maxPosX = 12f;
            // Each scroll change reaches the camera scroller only through this listener.
            scroller.onValueChanged.AddListener(cameraScroller.OnScrollRectValueChanged);
            tutorial.cameraCanvasScroller = cameraScroller;
            tutorial.panCameraLine = Player.Build.Rect("Pan Camera Line", canvas, new Vector2(0f, -300f), new Vector2(1200f, 20f), typeof(Image)).GetComponent<Image>();
            // The pan hint line ignores raycasts, so it never swallows a drag meant for the scroll
            // view under it.
            tutorial.panCameraLine.raycastTarget = false;
            // The hint hand is a child of the camera, so it keeps its place on screen while the
            // camera pans.
            tutorial.panCameraHandHelper = Hand("Pan Camera Hand", camera.transform, new Vector3(2.5f, -0.5f, 3f));
            tutorial.panCameraLeftPosX = 1f;

            // Floor, walls and the touch plane the picker casts onto.
            Box("Floor", world, new Vector3(0f, -0.75f, 0f), new Vector3(60f, 1f, 10f));
            var walls = Player.Build.Add<SceneColliderController>("Scene Colliders", world);
            walls.cameraCanvasScroller = cameraScroller;
            // Box sets world positions, so these walls start at the origin whatever the
            // controller's own position is.
            walls.leftWallCollider = Box("Left Wall", walls.transform, Vector3.zero, new Vector3(1f, 10f, 10f));
            walls.rightWallCollider = Box("Right Wall", walls.transform, Vector3.zero, new Vector3(1f, 10f, 10f));
            walls.ceilingWallCollider = Box("Ceiling", walls.transform, new Vector3(0f, 3.5f, 0f), new Vector3(1f, 1f, 10f));
            tutorial.colliderController = walls;
            tutorial.startingWorldRightCollider = Box("Starting World Right Wall", world, Vector3.zero, new Vector3(1f, 10f, 10f));
            // The plane is 200 by 200 and 0.01 deep. As a trigger it blocks no bodies but still
            // gives the picker a surface to cast onto.
            BoxCollider touchPlane = Box("Touch Plane", world, Vector3.zero, new Vector3(200f, 200f, 0.01f));
            touchPlane.isTrigger = true;
            touchPlane.gameObject.layer = LayerMask.NameToLayer("TouchPlane");

            // The picker's body is kinematic, so scripts move it and physics does not. Its spring
            // (200, damped by 5) pulls whatever body is connected to the joint.
            var picker = Player.Build.Go("Picker", world, typeof(Rigidbody), typeof(SpringJoint)).AddComponent<Picker>();
            picker.GetComponent<Rigidbody>().isKinematic = true;
            var spring = picker.GetComponent<SpringJoint>();
            spring.spring = 200f;
            spring.damper = 5f;
            picker.backPlane = touchPlane;
            picker.raycastCamera = camera;
            picker.cameraCanvasScroller = cameraScroller;
            tutorial.picker = picker;

            // One config per HappoType value, all sharing a single controller.
            tutorial.randomHapposConfigs = HappoConfigs();
            tutorial.happo = Character(world);
            tutorial.crossSprite = Player.Build.Add<SpriteRenderer>("Cross", world);
            tutorial.crossSprite.transform.position = new Vector3(2f, -0.25f, 0f);
            // The arrow is a child of the cross, so it moves with it.
            tutorial.crossHelperArrowSprite = Player.Build.Add<SpriteRenderer>("Cross Arrow", tutorial.crossSprite.transform);
            tutorial.happosLogoSprite = Player.Build.Add<SpriteRenderer>("Logo", world);

            var balloon = Player.Build.Add<TutorialHotAirBalloon>("HotAirBalloon", world);
            balloon.tutorialScreen = tutorial;
            balloon.autoAddToPicker = false;
            balloon.attractAnimator = balloon.gameObject.AddComponent<Animator>();
            balloon.attractAnimator.runtimeAnimatorController = new RuntimeAnimatorController("balloon").Declare("attract", AnimatorControllerParameterType.Bool);
            // The drop area reaches in front of the character's plane, so a touch over the balloon hits it first.
            var drop = balloon.gameObject.AddComponent<BoxCollider>();
            drop.center = new Vector3(0f, 1f, 0f);
            // The box is 10 deep, reaching 5 units to each side of the balloon in z. Its centre is
            // raised 1 unit so it spans y from -1 to 3 around the balloon.
            drop.size = new Vector3(3f, 4f, 10f);
            drop.isTrigger = true;
            balloon.targetCollider = drop;
            tutorial.hotAirBalloon = balloon;
            // The balloon's passenger is a Bash model parented to the balloon, so it rides along.
            // Its BoneLookAt comes from HappoModel.
            tutorial.balloonHappoPrefabController = HappoModel("Balloon Happo", balloon.transform, HappoType.Bash);
            tutorial.balloonHappoBoneLookAt = tutorial.balloonHappoPrefabController.GetComponent<BoneLookAt>();

            tutorial.liftHappoSpline = HelpSpline("Lift Happo Spline", world);
            tutorial.moveToCrossSpline = HelpSpline("Move To Cross Spline", world);
            tutorial.moveToBalloonSpline = HelpSpline("Move To Balloon Spline", world);
            // Deactivated only after every reference above has been assigned.
            tutorial.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the world position, not the local one, so a parent's offset does not move the box.
        /// </summary>
        static BoxCollider Box(string name, Transform parent, Vector3 position, Vector3 size)
        {
            var box = Player.Build.Add<BoxCollider>(name, parent);
            box.transform.position = position;
            box.size = size;
            return box;
        }

        // The animator parameters the character's controller declares (placeholder for the art's controller).
        static RuntimeAnimatorController HappoController()
        {
            var controller = new RuntimeAnimatorController("happo");
            // Bools hold their value until cleared. The triggers in the next list reset themselves
            // once the animator consumes them.
            foreach (string p in new[] { "pickup", "celebrate", "idea", "attract", "turn_180" })
            {
                controller.Declare(p, AnimatorControllerParameterType.Bool);
            }
            foreach (string p in new[] { "wave", "thumbs_up", "yawn", "idle_01", "idle_02", "idle_03", "idle_04", "idle_05", "dance1", "dance2", "dance3", "dance4", "dance5" })
            {
                controller.Declare(p, AnimatorControllerParameterType.Trigger);
            }
            return controller;
        }

        /// <summary>
        /// Enum.GetValues returns the types in order of their underlying values, giving one config
        /// per type in that order.
        /// </summary>
        static HappoSceneConfig[] HappoConfigs()
        {
            RuntimeAnimatorController controller = HappoController();
            var types = (HappoType[])Enum.GetValues(typeof(HappoType));
            return Array.ConvertAll(types, t => new HappoSceneConfig { happoType = t, animController = controller });
        }

        // One blank outfit prefab per character type: an animator, a look-at bone and a body renderer.
        static HappoPrefab[] happoPrefabs;

        /// <summary>
        /// The cache is rebuilt when it is null or when its first prefab has been destroyed, since
        /// a destroyed UnityEngine.Object tests false. Only element 0 is checked.
        /// </summary>
        static HappoPrefab[] HappoPrefabs()
        {
            if (happoPrefabs != null && happoPrefabs[0])
            {
                return happoPrefabs;
            }
            happoPrefabs = Array.ConvertAll((HappoType[])Enum.GetValues(typeof(HappoType)), t =>
            {
                // Names are lowercased type names, so HappoType.Bash becomes "happo_bash".
                var prefab = Player.Build.Add<HappoPrefab>("happo_" + t.ToString().ToLower());
                prefab.happoType = t;
                prefab.gameObject.AddComponent<Animator>();
                prefab.lookAtBone = Player.Build.Go("head", prefab.transform);
                prefab.bodyRenderer = Player.Build.Add<SkinnedMeshRenderer>("body", prefab.transform);
                // Only Bella gets a prop, parented to the head bone so it follows the head.
                if (t == HappoType.Bella)
                {
                    Player.Build.Go("prop_bella_Corolle1", prefab.lookAtBone.transform);
                }
                EngineHost.MakePrefab(prefab.gameObject);
                return prefab;
            });
            return happoPrefabs;
        }

        // A character model that can change outfit, with its look-at.
        static HappoPrefabController HappoModel(string name, Transform parent, HappoType type)
        {
            GameObject go = Player.Build.Go(name, parent, typeof(BoneLookAt));
            var model = go.AddComponent<HappoPrefabController>();
            model.prefabs = HappoPrefabs();
            // Any HappoType finds a match, because the cache holds one prefab per enum value.
            model.activePrefabChild = UnityEngine.Object.Instantiate(Array.Find(model.prefabs, p => p.happoType == type), go.transform);
            // Each model gets a new controller of its own. It is not the instance shared by the
            // configs.
            model.activePrefabChild.GetComponent<Animator>().runtimeAnimatorController = HappoController();
            // The look-at aims the instance's head bone, not the prefab's.
            go.GetComponent<BoneLookAt>().bone = model.activePrefabChild.lookAtBone.transform;
            return model;
        }

        // The tutorial character: a rigid body on the "Happo" layer that the picker lifts by its middle.
        static Happo Character(Transform parent)
        {
            // The tutorial character reuses HappoModel, so it has the same Bash outfit, look-at
            // and controller setup as the balloon passenger.
            HappoPrefabController model = HappoModel("Happo", parent, HappoType.Bash);
            GameObject go = model.gameObject;
            go.layer = LayerMask.NameToLayer("Happo");
            go.AddComponent<Rigidbody>();
            var capsule = go.AddComponent<CapsuleCollider>();
            // With centre 0.5 and height 1, the capsule spans y from 0 to 1 locally. The 0.5 held
            // offset below is its middle.
            capsule.center = new Vector3(0f, 0.5f, 0f);
            capsule.radius = 0.3f;
            capsule.height = 1f;
            var happo = go.AddComponent<Happo>();
            happo.autoAddToPicker = false;
            happo.pickupHeldOffset = new Vector3(0f, 0.5f, 0f);
            // The attract animator is the outfit instance's animator, which carries the controller
            // set in HappoModel.
            happo.attractAnimator = model.activePrefabChild.GetComponent<Animator>();
            happo.happoIdeaBulb = Player.Build.Add<HappoIdeaBulb>("Idea Bulb", go.transform);
            happo.happoIdeaBulb.gameObject.AddComponent<SpriteRenderer>();
            return happo;
        }

        // A hint hand: its animator's first child is the hand that scales in.
        static HappoHandHelper Hand(string name, Transform parent, Vector3 localPosition)
        {
            var hand = Player.Build.Add<HappoHandHelper>(name, parent);
            // The position is local, so the hand is placed relative to its parent: the camera or a
            // help spline.
            hand.transform.localPosition = localPosition;
            hand.handAnimator = Player.Build.Add<Animator>("Hand Animator", hand.transform);
            hand.handAnimator.runtimeAnimatorController = new RuntimeAnimatorController("hand")
                .Declare("scale_out", AnimatorControllerParameterType.Trigger)
                .Declare("press", AnimatorControllerParameterType.Trigger)
                .Declare("grab", AnimatorControllerParameterType.Bool);
            Player.Build.Go("Hand", hand.handAnimator.transform);
            return hand;
        }

        // A hint path: a two-anchor spline (start with its out tangent, end with its in tangent), its line and arrow.
        static TutorialHelpSpline HelpSpline(string name, Transform parent)
        {
            var help = Player.Build.Add<TutorialHelpSpline>(name, parent);
            help.spline = Player.Build.Add<Spline>("Spline", help.transform);
            // Both anchors are children of the spline, and each tangent is a child of its anchor,
            // so moving an anchor carries its tangent with it.
            help.startNode = Player.Build.Add<SplineAnchor>("Start", help.spline.transform).transform;
            help.startNodeOutTangent = Player.Build.Go("OutTangent", help.startNode).transform;
            help.endNode = Player.Build.Add<SplineAnchor>("End", help.spline.transform).transform;
            help.endNodeInTangent = Player.Build.Go("InTangent", help.endNode).transform;
            help.lineRenderer = Player.Build.Add<LineRenderer>("Line", help.transform);
            help.endArrow = Player.Build.Add<SpriteRenderer>("Arrow", help.endNode);
            // The spline's hand sits at the spline root's origin.
            help.handHelper = Hand("Hand Helper", help.transform, Vector3.zero);
            return help;
        }
    }
}
