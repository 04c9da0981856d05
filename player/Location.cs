/*
 * Assembles the shared frame of a location scene in code and wires its parts into the screen, the
 * tasks and the props. Build creates the camera, canvas, screen, scroller, picker, floor, walls,
 * the three scene characters and the intro cutscene, in an order where each part exists before
 * another part takes a reference to it. Task, Payoff and Prop then add objects at given world x
 * positions and collect them in Tasks and Props. Finish hands those lists to the screen, so it
 * must come after the last of those calls. A static ReportState hook, subscribed once per Build,
 * records the location screen's gameState each time it changes.
 */
using System;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Player
{
    // The frame every location scene shares. A location builder:
    //   var loc = Location.Build<PartyScreen>("party");          // camera, audio, event system, canvas + screen,
    //       // Back/Next/Complete/Pause buttons, scroller, picker, floor, walls, "Happo1..3", intro cutscene
    //   var task = loc.Task<MyTask>("MyTask", x, cameraX, "my_task"); // target/tap box, attract animator, camera,
    //       // task character, hand helper; add the task's own objects under task.transform (world = task x + local)
    //   loc.Payoff<MyPayoff>("MyPayoff", x, cameraX, "my_payoff");
    //   loc.Prop<HappoProp>("Cup", x, "prop_cup", "prop_use");     // optional; the pulser pulses them in turn
    //   loc.Character("Name", parent, localPos, type);             // any other HappoPrefabController (podium …)
    //   loc.Finish();                                               // hands tasks/props to the screen
    // Then set the screen subclass's own fields (loc.Screen) and the tasks' fields. Awake runs after the build.
    public class Location
    {
        /// <summary>
        /// Static and mutable: BuildCutscene reads it as the timeline's duration, so a new value
        /// must be set before Build to affect that location.
        /// </summary>
        public static float CutsceneLength = 8f;
        public const float CameraZ = -5f;

        /// <summary>
        /// The screen component created by Build; Task, Payoff and Finish write into it.
        /// </summary>
        public GameScreen Screen;
        public Camera Camera;
        public Transform Canvas;
        public CameraCanvasScroller Scroller;
        public Picker Picker;
        /// <summary>
        /// One model per HappoType, filled by Build; Character looks up and clones from this array.
        /// </summary>
        public HappoPrefab[] Prefabs;
        /// <summary>
        /// One animator controller shared by every character model; Prop and Finish add parameters
        /// to it.
        /// </summary>
        public RuntimeAnimatorController Controller;
        public readonly List<Task> Tasks = new List<Task>();
        public readonly List<HappoProp> Props = new List<HappoProp>();

        // Every parameter the character scripts set, typed on first use.
        public static readonly string[] HappoParameters =
        {
            "pickup", "celebrate", "idle_01", "idle_02", "idle_03", "idle_04", "idle_05", "dance1", "dance2", "dance3",
            "dance4", "dance5", "wave", "thumbs_up", "yawn", "idea", "turn_180", "walk_speed", "walk", "cheer",
            "saved_shot", "save_left", "save_middle", "save_right", "kick_ball_01", "kick_ball_02",
        };

        /// <summary>
        /// main is Happo1's type. random lists the other types, in order, and defaults to Star,
        /// Super and Fixit when it is empty. Happo2 and Happo3 take the first two of them, so a
        /// non-empty random must hold at least two types.
        /// </summary>
        public static Location Build<T>(string analyticsGameName, HappoType main = HappoType.Striker, params HappoType[] random) where T : GameScreen
        {
            var loc = new Location();
            // Camera, canvas, controller and scroller are made first because the screen, picker,
            // walls and characters below keep references to them.
            loc.Camera = Player.Build.Camera("Main Camera", new Vector3(0f, 1.2f, CameraZ), true);
            Player.Build.Add<EventSystem>("EventSystem");
            Player.Build.Add<AudioController>("AudioController");
            loc.Canvas = Player.Build.Canvas("Canvas").transform;
            loc.Controller = Animator("happo", HappoParameters);
            loc.Prefabs = HappoPrefabs(loc.Controller);
            loc.Scroller = loc.BuildScroller();
            RectTransform rect = Player.Build.Stretch(typeof(T).Name, loc.Canvas);
            T screen = rect.gameObject.AddComponent<T>();
            loc.Screen = screen;
            screen.canvasGroup = rect.gameObject.AddComponent<CanvasGroup>();
            screen.mainCamera = loc.Camera;
            screen.analyticsGameName = analyticsGameName;
            screen.cameraCanvasScroller = loc.Scroller;
            // Buttons sit at ±860 or 660 horizontally and ±440 vertically, in the corners of the
            // stretched screen rect. Each is wired to the matching handler on the screen.
            screen.backButton = Flourishes.IconButton("BackButton", rect, new Vector2(-860f, 440f), screen.BackButtonPressed, 150f, "Back");
            Player.Build.Button("PauseButton", rect, new Vector2(860f, 440f), screen.PauseButtonPressed, 150f, 150f);
            screen.nextButton = Player.Build.Button("NextButton", rect, new Vector2(660f, -440f), screen.NextButtonPressed, 150f, 150f);
            screen.completeButton = Player.Build.Button("CompleteButton", rect, new Vector2(860f, -440f), screen.CompleteButtonPressed, 150f, 150f);
            screen.completeButton.gameObject.AddComponent<PulseButton>();
            screen.debugUIRoot = Player.Build.Stretch("DebugUI", rect).gameObject;
            // The debug UI root exists but starts hidden.
            screen.debugUIRoot.SetActive(false);
            screen.gestureDisplay = Player.Build.Rect("SwipeHint", rect, Vector2.zero, new Vector2(100f, 100f), typeof(Image)).gameObject.AddComponent<FingerSwipeGestureDisplay>();
            screen.gestureDisplay.localEndPos = new Vector3(300f, 0f, 0f);

            loc.Picker = loc.BuildPicker();
            screen.picker = loc.Picker;
            loc.BuildWorld();

            var configs = new List<HappoSceneConfig>();
            // A config is built for every listed type, even when more than two are given. Only the
            // first two become scene characters, but all of them go into randomHapposConfigs.
            foreach (HappoType t in random.Length > 0 ? random : new[] { HappoType.Star, HappoType.Super, HappoType.Fixit })
            {
                configs.Add(loc.Config(t));
            }
            screen.mainHappoConfig = loc.Config(main);
            screen.randomHapposConfigs = configs.ToArray();
            screen.happos = new Happo[3];
            for (int i = 0; i < 3; i++)
            {
                // Characters are placed 1.2 apart from x = -2: Happo1 at -2, Happo2 at -0.8,
                // Happo3 at 0.4.
                screen.happos[i] = loc.SceneHappo("Happo" + (i + 1), new Vector3(-2f + 1.2f * i, 0f, 0f), i == 0 ? main : configs[i - 1].happoType);
            }
            screen.cutsceneController = loc.BuildCutscene();
            // Removing the handler before adding it keeps one subscription when several locations
            // are built in a run.
            EngineHost.FrameEnded -= ReportState;
            EngineHost.FrameEnded += ReportState;
            return loc;
        }

        /// <summary>
        /// Shared by every location: it is null while no GameScreen exists, so the first state of a
        /// newly loaded location is always printed.
        /// </summary>
        static GameScreen.GameState? lastState;

        // Prints the location screen's gameState when it changes, as "[state] FootballScreen Stage".
        static void ReportState()
        {
            GameScreen screen = UnityEngine.Object.FindObjectOfType<GameScreen>();
            GameScreen.GameState? now = screen != null ? screen.gameState : (GameScreen.GameState?)null;
            // The state is printed only when it is non-null and differs from the last one.
            // lastState is still updated on null, so a screen that disappears and returns prints
            // its state again.
            if (now != lastState && now != null)
            {
                EngineHost.Record("state", screen.GetType().Name + " " + now);
            }
            lastState = now;
        }

        public HappoSceneConfig Config(HappoType type)
        {
            // Names are derived from the type, e.g. Striker gives the sprite "Striker_name" and
            // the clip "vo_name_Striker". Every config shares the one controller.
            return new HappoSceneConfig { happoType = type, animController = Controller, cutsceneNameSprite = new Sprite { name = type + "_name" }, cutsceneNameVOClip = new AudioClip { name = "vo_name_" + type } };
        }

        public static RuntimeAnimatorController Animator(string name, params string[] parameters)
        {
            return new RuntimeAnimatorController(name, parameters);
        }

        // One placeholder model per character type, with the bones the scripts look for by name.
        static HappoPrefab[] HappoPrefabs(RuntimeAnimatorController controller)
        {
            var list = new List<HappoPrefab>();
            // One prefab per enum value, so Character's lookup finds a prefab for any HappoType
            // once Build has run.
            foreach (HappoType type in Enum.GetValues(typeof(HappoType)))
            {
                GameObject go = Player.Build.Go("Happo_" + type);
                EngineHost.MakePrefab(go);
                var prefab = go.AddComponent<HappoPrefab>();
                prefab.happoType = type;
                go.AddComponent<Animator>().runtimeAnimatorController = controller;
                go.AddComponent<HappoAnimationEventRelay>();
                prefab.bodyRenderer = Player.Build.Add<MeshRenderer>("Body", go.transform);
                // Bone offsets: Root_M at y 0.4 in the model, Head_M 0.5 above it (0.9 in the
                // model), and Prop_Ctrl at (0.3, 0.2) from the root, i.e. (0.3, 0.6) in the model.
                Transform root = Player.Build.Go("Root_M", go.transform).transform;
                root.localPosition = new Vector3(0f, 0.4f, 0f);
                prefab.lookAtBone = Player.Build.Go("Head_M", root).gameObject;
                prefab.lookAtBone.transform.localPosition = new Vector3(0f, 0.5f, 0f);
                Player.Build.Go("Prop_Ctrl", root).transform.localPosition = new Vector3(0.3f, 0.2f, 0f);
                list.Add(prefab);
            }
            return list.ToArray();
        }

        // A HappoPrefabController wearing the given type (its model a clone of that type's prefab).
        public HappoPrefabController Character(string name, Transform parent, Vector3 localPos, HappoType type, params Type[] components)
        {
            // components are added when the object is made, so the BoneLookAt check below finds
            // one only if the caller listed it.
            GameObject go = Player.Build.Go(name, parent, components);
            go.transform.localPosition = localPos;
            var controller = go.AddComponent<HappoPrefabController>();
            controller.prefabs = Prefabs;
            HappoPrefab prefab = Array.Find(Prefabs, p => p.happoType == type);
            controller.activePrefabChild = UnityEngine.Object.Instantiate(prefab, go.transform);
            // The clone is renamed back to the prefab's name, dropping the suffix Unity gives
            // instantiated objects, so lookups by the model's name still match.
            controller.activePrefabChild.name = prefab.name;
            controller.activePrefabChild.transform.localPosition = Vector3.zero;
            BoneLookAt look = go.GetComponent<BoneLookAt>();
            if (look != null)
            {
                // Points the look-at at the clone's Head_M bone, not the prefab's.
                look.bone = controller.activePrefabChild.lookAtBone.transform;
            }
            return controller;
        }

        Happo SceneHappo(string name, Vector3 pos, HappoType type)
        {
            // The first collider is the drop target (reaching in front of the prop plane), the capsule the body.
            HappoPrefabController controller = Character(name, null, pos, type, typeof(Rigidbody), typeof(BoxCollider), typeof(CapsuleCollider), typeof(BoneLookAt));
            GameObject go = controller.gameObject;
            go.layer = LayerMask.NameToLayer("Happo");
            var target = go.GetComponent<BoxCollider>();
            target.isTrigger = true;
            // The trigger spans z -1.0 to 0.2 and y 0 to 1, in front of the capsule, which is
            // centred at z 0.
            target.center = new Vector3(0f, 0.5f, -0.4f);
            target.size = new Vector3(0.5f, 1f, 1.2f);
            var capsule = go.GetComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 0.5f, 0f);
            capsule.height = 1f;
            capsule.radius = 0.3f;
            var happo = go.AddComponent<Happo>();
            happo.happoPrefabController = controller;
            happo.boneLookAt = go.GetComponent<BoneLookAt>();
            // The attract animator is the model clone's Animator, the same one that carries the
            // shared controller.
            happo.attractAnimator = controller.activePrefabChild.GetComponent<Animator>();
            happo.pickupHeldOffset = new Vector3(0f, 0.5f, 0f);
            Transform bulb = Player.Build.Go("IdeaBulb", go.transform, typeof(SpriteRenderer)).transform;
            // The idea bulb floats at y 1.4, above the 1-unit-tall body.
            bulb.localPosition = new Vector3(0f, 1.4f, 0f);
            happo.happoIdeaBulb = bulb.gameObject.AddComponent<HappoIdeaBulb>();
            return happo;
        }

        CameraCanvasScroller BuildScroller()
        {
            RectTransform rect = Player.Build.Stretch("CameraScroller", Canvas);
            var scrollRect = rect.gameObject.AddComponent<CameraScrollRect>();
            scrollRect.viewport = Player.Build.Stretch("Viewport", rect, typeof(Image));
            // The content is 5760 wide, three times the 1920 width used elsewhere for the canvas,
            // and the scroll rect moves only horizontally.
            scrollRect.content = Player.Build.Rect("Content", scrollRect.viewport, Vector2.zero, new Vector2(5760f, 1080f));
            scrollRect.vertical = false;
            var scroller = rect.gameObject.AddComponent<CameraCanvasScroller>();
            scroller.scrollCamera = Camera;
            scroller.scrollRect = scrollRect;
            // Camera x is kept between -8 and 8. Task uses the same range to turn a task's x into
            // its pan ratio.
            scroller.minPosX = -8f;
            scroller.maxPosX = 8f;
            scroller.cutsceneCameraHolder = Player.Build.Go("CutsceneCameraHolder").transform;
            // Scroll changes drive the camera through the scroller.
            scrollRect.onValueChanged.AddListener(scroller.OnScrollRectValueChanged);
            return scroller;
        }

        Picker BuildPicker()
        {
            var picker = Player.Build.Add<Picker>("Picker");
            // The picker's body is kinematic, and the spring joint (150 stiffness, 5 damping)
            // pulls a grabbed body toward it. The anchor is not auto-configured.
            picker.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var spring = picker.gameObject.AddComponent<SpringJoint>();
            spring.autoConfigureConnectedAnchor = false;
            spring.spring = 150f;
            spring.damper = 5f;
            var plane = Player.Build.Add<BoxCollider>("TouchPlane");
            // The touch plane is a thin 100 x 100 trigger on the Ignore Raycast layer, handed to
            // the picker as its back plane.
            plane.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            plane.size = new Vector3(100f, 100f, 0.01f);
            plane.isTrigger = true;
            picker.backPlane = plane;
            picker.raycastCamera = Camera;
            picker.cameraCanvasScroller = Scroller;
            return picker;
        }

        // Floor (tag "Floor") and the scene walls kept at the scroll limits by a SceneColliderController.
        void BuildWorld()
        {
            var floor = Player.Build.Add<BoxCollider>("Floor");
            floor.tag = "Floor";
            // Centre y -0.5 and height 1 put the floor's top at y 0, where characters and props
            // stand. It spans z -12 to 28.
            floor.center = new Vector3(0f, -0.5f, 8f);
            floor.size = new Vector3(40f, 1f, 40f);
            var walls = Player.Build.Add<SceneColliderController>("SceneColliders");
            walls.cameraCanvasScroller = Scroller;
            // The side walls are created at the origin. Their x comes from the controller and the
            // scroller; only the ceiling is placed here, at y 6.
            walls.leftWallCollider = Wall("LeftWall", walls.transform, new Vector3(1f, 20f, 4f));
            walls.rightWallCollider = Wall("RightWall", walls.transform, new Vector3(1f, 20f, 4f));
            walls.ceilingWallCollider = Wall("Ceiling", walls.transform, new Vector3(16f, 1f, 4f));
            walls.ceilingWallCollider.transform.position = new Vector3(0f, 6f, 0f);
        }

        static BoxCollider Wall(string name, Transform parent, Vector3 size)
        {
            var box = Player.Build.Add<BoxCollider>(name, parent);
            box.size = size;
            return box;
        }

        // The intro Timeline: tracks Happo1..3 bound to the cutscene characters' models, HappoBubble1..3 bound to
        // name bubbles, and a CutsceneSFX track; it stops after CutsceneLength.
        CutsceneController BuildCutscene()
        {
            var controller = Player.Build.Add<CutsceneController>("Cutscene");
            var director = Player.Build.Add<PlayableDirector>("CutsceneDirector", controller.transform);
            // The timeline is made in code, named intro_cutscene and given CutsceneLength as its
            // duration.
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.name = "intro_cutscene";
            timeline.durationSeconds = CutsceneLength;
            director.playableAsset = timeline;
            // The director starts inactive, so the cutscene does not play until the controller
            // starts it.
            director.gameObject.SetActive(false);
            controller.cutsceneDirector = director;
            for (int i = 1; i <= 3; i++)
            {
                // The cutscene characters use the same x positions as Happo1..3 (-2, -0.8, 0.4)
                // and are always of type Party.
                HappoPrefabController happo = Character("Cutscene Happo" + i, director.transform, new Vector3(-2f + 1.2f * (i - 1), 0f, 0f), HappoType.Party, typeof(CutsceneHappo));
                happo.GetComponent<CutsceneHappo>().propBoneName = "Prop_Ctrl";
                // Each track is bound to the model clone, not the controller object, so the
                // timeline animates the model.
                director.SetGenericBinding(timeline.AddTrack("Happo" + i), happo.activePrefabChild.gameObject);
                GameObject bubble = Player.Build.Go("HappoBubble" + i, happo.transform, typeof(SpriteRenderer), typeof(AudioSource));
                director.SetGenericBinding(timeline.AddTrack("HappoBubble" + i), bubble);
            }
            timeline.AddTrack("CutsceneSFX");
            Transform bars = Player.Build.Canvas("Cutscene Canvas", director.transform, 5).transform;
            // Each bar is 120 tall, centred 480 from the middle, so the pair covers 420 to 540
            // above and below the centre.
            controller.blackBars = new[]
            {
                Player.Build.Rect("BlackBarTop", bars, new Vector2(0f, 480f), new Vector2(1920f, 120f), typeof(Image)).gameObject,
                Player.Build.Rect("BlackBarBottom", bars, new Vector2(0f, -480f), new Vector2(1920f, 120f), typeof(Image)).gameObject,
            };
            return controller;
        }

        // A task at world x: a trigger box in front of the stage as drop target and tap collider, an attract
        // animator, its own camera (inactive), a task character (taskHappo: null for none) and a hand helper.
        public T Task<T>(string name, float x, float cameraX, string analyticsName, Vector3? taskHappoPos = null) where T : Task
        {
            GameObject go = Player.Build.Go(name);
            // The task object sits at world x; its children are placed relative to it.
            go.transform.position = new Vector3(x, 0f, 0f);
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 0.8f, -1f);
            // The trigger spans y 0 to 1.6 and z -2 to 0, in front of the stage. One box serves
            // both as the drop target and as the tap collider.
            box.size = new Vector3(1.2f, 1.6f, 2f);
            var task = go.AddComponent<T>();
            task.parentGame = Screen;
            task.targetCollider = task.tapCollider = box;
            task.analyticsTaskName = analyticsName;
            task.startTaskCameraTargetPosX = cameraX;
            task.hasBackButton = true;
            // Maps x from the scroll range -8..8 to 0..1: x = 0 gives 0.5, x = -8 gives 0, and x =
            // 12 is clamped to 1.
            task.cameraPanPulseMovmentRatioX = Mathf.Clamp01((x + 8f) / 16f);
            task.attractAnimator = Player.Build.Add<Animator>("Attract", go.transform);
            task.attractAnimator.runtimeAnimatorController = Animator("attract", "attract");
            task.taskCamera = Player.Build.Camera(name + " Camera", new Vector3(x, 1.5f, -3f), false, go.transform);
            // The task camera starts inactive, so the main camera renders until the task switches
            // cameras.
            task.taskCamera.gameObject.SetActive(false);
            if (taskHappoPos.HasValue)
            {
                task.taskHappoPrefabController = Character(name + " Happo", go.transform, taskHappoPos.Value, HappoType.Party);
            }
            task.handHelper = HandHelper(go.transform);
            // Payoffs are built the same way but kept out of Tasks, so Finish never puts them in
            // the screen's task array; Payoff stores them in Screen.payoff instead.
            if (!(task is Payoff))
            {
                Tasks.Add(task);
            }
            return task;
        }

        public T Payoff<T>(string name, float x, float cameraX, string analyticsName, Vector3? taskHappoPos = null) where T : Payoff
        {
            T payoff = Task<T>(name, x, cameraX, analyticsName, taskHappoPos);
            Screen.payoff = payoff;
            return payoff;
        }

        public HappoHandHelper HandHelper(Transform parent)
        {
            var helper = Player.Build.Add<HappoHandHelper>("HandHelper", parent);
            helper.handAnimator = Player.Build.Add<Animator>("Hand", helper.transform);
            // The hand's controller has the scale_out, press and grab parameters, plus a scale_out
            // clip built by Flourishes.Clip with ScaleOutComplete.
            helper.handAnimator.runtimeAnimatorController = Animator("hand", "scale_out", "press", "grab").AddClip(Flourishes.Clip("scale_out", 0.5f, "ScaleOutComplete"));
            helper.handAnimator.gameObject.AddComponent<HappoHand>();
            Player.Build.Go("HandSprite", helper.handAnimator.transform, typeof(SpriteRenderer));
            // The hand object starts hidden.
            helper.handAnimator.gameObject.SetActive(false);
            return Player.Build.Fill(helper);
        }

        // A prop on the floor in front of the characters; its trigger is added to the character animator.
        public T Prop<T>(string name, float x, string happoTrigger, string sfxID, params Type[] components) where T : HappoProp
        {
            GameObject go = Player.Build.Go(name, null, components);
            go.layer = LayerMask.NameToLayer("HappoProp");
            // y 0.15 is half the 0.3 box, so the prop rests on the floor's top at y 0. z is the
            // scroller's prop plane.
            go.transform.position = new Vector3(x, 0.15f, CameraCanvasScroller.PropWorldPositionZ);
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            var prop = go.AddComponent<T>();
            prop.happoAnimTriggerName = happoTrigger;
            prop.parentHappoBoneName = "Prop_Ctrl";
            prop.sfxID = sfxID;
            // Declared on the shared controller, so every character's animator accepts the prop's
            // trigger.
            Controller.Declare(happoTrigger, 0);
            Props.Add(prop);
            return prop;
        }

        // Hands the tasks and props to the screen (the screen is not filled: activeTask must stay empty) and declares
        // each looping prop's "<trigger>_looping" bool.
        public void Finish()
        {
            // Tasks are copied when Finish runs, so a task added after Finish does not reach the
            // screen.
            Screen.tasks = Tasks.ToArray();
            foreach (HappoProp prop in Props.FindAll(p => p.isLoopingAnimation))
            {
                // e.g. a looping prop with trigger "prop_cup" adds a bool "prop_cup_looping".
                Controller.Declare(prop.happoAnimTriggerName + "_looping", AnimatorControllerParameterType.Bool);
            }
            // The pulser is created only when at least one prop exists; otherwise propPulser is
            // left unset.
            if (Props.Count > 0)
            {
                Screen.propPulser = Player.Build.Add<HappoPropPulser>("PropPulser");
                Screen.propPulser.props = Props.ToArray();
            }
        }
    }

    // On each character model, by its Animator: hands the animation's prop event on to the character's Happo.
    public class HappoAnimationEventRelay : MonoBehaviour
    {
        /// <summary>
        /// Invoked by name from an animation event on the model's Animator.
        /// </summary>
        void PropAnimationEventTriggered()
        {
            // Searches this object and its parents. Models with no Happo above them, such as the
            // cutscene and task characters, ignore the event.
            Happo happo = GetComponentInParent<Happo>();
            if (happo != null)
            {
                happo.PropAnimationEventTriggered();
            }
        }
    }
}
