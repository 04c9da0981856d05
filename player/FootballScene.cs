/*
 * Builds the Football location scene in code on top of Location: Build creates the frame with four
 * Happo types, sets the screen's own fields, adds the props, then the lawn task, goal task and
 * penalty payoff, wires each, and sets the podium as the screen's postCutscene before loc.Finish.
 * Goal and payoff are created before CutGrass because the lawn task keeps references to both.
 * Within each helper, explicit assignments come before any Build.Fill call, since Fill keeps
 * fields already set and only creates objects for the rest. Many positions are world coordinates
 * chosen so that cameras, splines, colliders and characters line up; the comments below trace
 * those numbers.
 */
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The Football location scene: the shared frame, four props, the lawn task, the goal task, the penalty
    // payoff (goal at z 7.7 behind the stage, ball spot at z 2.6) and the podium.
    public static class FootballScene
    {
        public static void Build()
        {
            Location loc = Location.Build<FootballScreen>("football", HappoType.Striker, HappoType.Star, HappoType.Super, HappoType.Fixit);
            var screen = (FootballScreen)loc.Screen;
            // Grass and Skybox are created at the scene root, outside the location's hierarchy.
            screen.grassRenderer = Player.Build.Add<MeshRenderer>("Grass");
            screen.skybox = Player.Build.Go("Skybox").transform;
            screen.hasExitCutscene = true;
            Props(loc);

            var grass = loc.Task<CutGrassTask>("CutGrassTask", -3.4f, -3f, "cut_grass");
            var goal = loc.Task<FixGoalTask>("FixGoalTask", 3.4f, 3f, "fix_goal", new Vector3(2.4f, 0f, 3.5f));
            var payoff = loc.Payoff<FootballPayoff>("FootballPayoff", 1.8f, 0f, "penalty_shootout");
            CutGrass(loc, grass, goal, payoff);
            FixGoal(goal);
            Penalty(loc, payoff);
            screen.postCutscene = Podium(loc);
            loc.Finish();
        }

        static void Props(Location loc)
        {
            // Only the vuvuzela gets its own drop sound here; the loop below gives prop_drop to
            // the props whose sfxID is still null.
            loc.Prop<HappoProp>("Vuvuzela", -2.6f, "prop_vuvuzela", "prop_use", typeof(VuvuzelaDropPropAudio)).GetComponent<DropPropAudio>().sfxID = "football_trumpet_drop";
            loc.Prop<BubbleGunProp>("BubbleGun", -1.4f, "prop_bubble_gun", "performance_bubble_gun", typeof(DropPropAudio)).bubblePS = Player.Build.Add<ParticleSystem>("Bubbles");
            loc.Prop<DrinkProp>("Drink", -0.2f, "prop_drink", "prop_use", typeof(DropPropAudio)).drinkPS = Player.Build.Add<ParticleSystem>("DrinkPS");
            loc.Prop<FoodProp>("Food", 1.1f, "prop_food", "prop_use", typeof(DropPropAudio));
            foreach (HappoProp prop in loc.Props)
            {
                // Only the bubble gun loops its animation; every other prop is set to not loop.
                prop.isLoopingAnimation = prop is BubbleGunProp;
                DropPropAudio drop = prop.GetComponent<DropPropAudio>();
                drop.sfxID = drop.sfxID ?? "prop_drop";
            }
        }

        // The lawn lies flat at z 2..6 left of the stage, seen from above by the task camera; the character rides
        // behind the mower.
        static void CutGrass(Location loc, CutGrassTask task, FixGoalTask goal, FootballPayoff payoff)
        {
            task.fixGoalTask = goal;
            task.footballPayoff = payoff;
            // From height 5 at z 1.5, tilted 60° down, the view centre meets the ground near z 1.5
            // + 5 / tan 60° ≈ 4.4, close to the lawn's centre at z 4.
            task.taskCamera.transform.position = new Vector3(-3.4f, 5f, 1.5f);
            task.taskCamera.transform.eulerAngles = new Vector3(60f, 0f, 0f);
            var mower = Player.Build.Add<LawnMower>("LawnMower", task.transform);
            // The lawn spans x -6.4..-0.4, so the mower starts 0.4 outside its left edge and
            // begins cutting 0.4 inside it.
            mower.transform.position = new Vector3(-6.8f, 0f, 4f);
            mower.cuttingStartPos = new Vector3(-6f, 0f, 4f);
            mower.particleSystems = new[] { Player.Build.Add<ParticleSystem>("GrassSpray", mower.transform) };
            mower.enabled = false;
            task.lawnMower = mower;
            // The start position is stored relative to the task, unlike the world position set
            // above.
            task.lawnMowerStartPos = mower.transform.localPosition;
            // Parented to the mower 0.8 to its left, the character moves with it.
            task.taskHappoPrefabController = loc.Character("CutGrassTask Happo", mower.transform, new Vector3(-0.8f, 0f, 0f), HappoType.Party);
            var lawn = Player.Build.Add<PaintGrass>("Lawn", task.transform);
            lawn.transform.position = new Vector3(-3.4f, 0f, 4f);
            lawn.transform.eulerAngles = new Vector3(90f, 0f, 0f);
            // After the 90° turn about x, the collider's 6 x 4 face lies flat over x -6.4..-0.4
            // and z 2..6, 0.02 thick.
            lawn.gameObject.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 0.02f);
            lawn.mower = mower;
            lawn.paintRenderer = lawn.gameObject.AddComponent<MeshRenderer>();
            lawn.paintCamera = task.taskCamera;
            lawn.dimensions = new Vector2(6f, 4f);
            lawn.baseTexture = new Texture2D(4, 4) { name = "grass_mask_base" };
            lawn.brushTexture = new Texture2D(4, 4) { name = "grass_brush" };
            // Mower and painter both start disabled, with all their references already set.
            lawn.enabled = false;
            task.grassPainter = lawn;
        }

        // Four stencils on the goal line at z 4 (posts and crossbar halves), five floor holders at z 2.5.
        static void FixGoal(FixGoalTask task)
        {
            Transform t = task.transform;
            task.taskCamera.transform.position = new Vector3(3.4f, 1.2f, -0.5f);
            // The character's look-at component aims at its active prefab's lookAtBone; the picker
            // below reaches it through GetComponent.
            task.taskHappoPrefabController.gameObject.AddComponent<BoneLookAt>().bone = task.taskHappoPrefabController.activePrefabChild.lookAtBone.transform;
            task.completedGoalHolder = Player.Build.Go("CompletedGoal", t);
            task.stencilsHolder = Player.Build.Go("Stencils", t);
            task.goalPartsHolder = Player.Build.Go("GoalParts", t);
            // The four arrays are parallel, one entry per stencil: left post, left and right
            // crossbar halves, right post.
            var types = new[] { GoalPartStencil.StencilType.Left, GoalPartStencil.StencilType.TopLeft, GoalPartStencil.StencilType.TopRight, GoalPartStencil.StencilType.Right };
            var snaps = new[] { new Vector3(-1.4f, 0f, 4f), new Vector3(-1.4f, 1.85f, 4f), new Vector3(1.4f, 1.85f, 4f), new Vector3(1.4f, 0f, 4f) };
            var offsets = new[] { new Vector3(0f, 0.925f, 0f), new Vector3(0.925f, 0f, 0f), new Vector3(-0.925f, 0f, 0f), new Vector3(0f, 0.925f, 0f) };
            var partTypes = new[] { GoalPart.GoalPartType.Post, GoalPart.GoalPartType.Plank, GoalPart.GoalPartType.Pipe, GoalPart.GoalPartType.Branch };
            task.goalPartStencils = new GoalPartStencil[4];
            task.goalPostBrackets = new GameObject[3];
            task.goalPartPrefabs = new GoalPart[4];
            for (int i = 0; i < 4; i++)
            {
                var stencil = Player.Build.Add<GoalPartStencil>("Stencil_" + types[i], task.stencilsHolder.transform);
                // Offsets of 0.925, half of 1.85, move each stencil to the middle of its part: the
                // left post's stencil sits at (-1.4, 0.925, 4) and the left crossbar half's at
                // (-0.475, 1.85, 4).
                stencil.transform.localPosition = snaps[i] + offsets[i];
                stencil.spriteRenderer = stencil.gameObject.AddComponent<SpriteRenderer>();
                stencil.partSnapPos = snaps[i];
                // The two crossbar halves are turned 90° about z to lie level.
                stencil.partSnapRot = i == 1 || i == 2 ? new Vector3(0f, 0f, 90f) : Vector3.zero;
                stencil.stencilType = types[i];
                task.goalPartStencils[i] = stencil;
                // Only three brackets exist for four stencils, so index 3 has none.
                if (i < 3)
                {
                    task.goalPostBrackets[i] = Player.Build.Go("Bracket" + i, task.completedGoalHolder.transform);
                    task.goalPostBrackets[i].SetActive(false);
                }
                // Parts are made at the scene root and registered as prefabs; their 0.8-long hit
                // collider is what the task handles.
                var part = Player.Build.Add<GoalPart>("GoalPart_" + partTypes[i]);
                EngineHost.MakePrefab(part.gameObject);
                part.gameObject.tag = "GoalPost";
                part.type = partTypes[i];
                part.hitCollider = part.gameObject.AddComponent<BoxCollider>();
                part.hitCollider.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.2f, 0.2f);
                part.onFloorLocalPos = new Vector3(0f, 0.1f, 0f);
                task.goalPartPrefabs[i] = part;
            }
            task.goalPartFloorHolders = new Transform[5];
            for (int i = 0; i < 5; i++)
            {
                task.goalPartFloorHolders[i] = Player.Build.Go("FloorHolder" + i, task.goalPartsHolder.transform).transform;
                // Five holders at local x -2, -1, 0, 1 and 2, all at z 2.5.
                task.goalPartFloorHolders[i].localPosition = new Vector3(-2f + i, 0f, 2.5f);
            }
            // The throw path runs from (0, 2, 1) down to z 2.5, the line the floor holders sit on.
            task.goalPartThrowSpline = Spline("GoalPartThrowSpline", t, new Vector3(0f, 2f, 1f), new Vector3(0f, 0f, 2.5f));
            var picker = Player.Build.Add<GoalPartPicker>("GoalPartPicker", t);
            picker.fixGoalTask = task;
            task.goalPartPicker = picker;
            picker.raycastCamera = task.taskCamera;
            picker.happoBoneLookAt = task.taskHappoPrefabController.GetComponent<BoneLookAt>();
            // The ground plane's top lies at y 0 over local z -0.2..3.9; the back plane, 0.1
            // thick, sits just behind the goal line at z 4.
            picker.groundPlane = Plane("GroundPlane", t, new Vector3(0f, -0.05f, 1.85f), new Vector3(8f, 0.1f, 4.1f));
            picker.backPlane = Plane("BackPlane", t, new Vector3(0f, 2f, 4.05f), new Vector3(10f, 6f, 0.1f));
            // Picker, stencils and parts all start hidden.
            picker.gameObject.SetActive(false);
            task.stencilsHolder.SetActive(false);
            task.goalPartsHolder.SetActive(false);
        }

        static BoxCollider Plane(string name, Transform parent, Vector3 localPos, Vector3 size)
        {
            var box = Player.Build.Add<BoxCollider>(name, parent);
            box.transform.localPosition = localPos;
            box.size = size;
            // Each plane is a trigger and starts inactive.
            box.isTrigger = true;
            box.gameObject.SetActive(false);
            return box;
        }

        static Spline Spline(string name, Transform parent, params Vector3[] anchors)
        {
            var spline = Player.Build.Add<Spline>(name, parent);
            foreach (Vector3 a in anchors)
            {
                // Anchors are added as children in argument order, at local positions.
                Player.Build.Add<SplineAnchor>("Anchor", spline.transform).transform.localPosition = a;
            }
            return spline;
        }

        // The basket rolls in to the payoff box; the ball flies along a spline whose local z -2.5 (the shot's target wall)
        // lies at the goal at z 7.7, x keeping its side; the aim arrow is turned half round, so that a positive angle,
        // which shoots right, also points right as the camera sees it.
        static void Penalty(Location loc, FootballPayoff payoff)
        {
            Transform t = payoff.transform;
            payoff.taskCamera.transform.position = new Vector3(0f, 1.4f, 0.4f);
            // Takes whichever SceneColliderController already exists in the loaded scenes.
            payoff.sceneColliderControl = Object.FindObjectOfType<SceneColliderController>();
            payoff.basketAnimation = Player.Build.Add<FootballBasketAnimation>("Basket", t);
            payoff.basketAnimation.transform.localPosition = new Vector3(7f, 0f, 0.5f);
            payoff.basketAnimation.targetPos = new Vector3(0f, 0f, 0.5f);
            payoff.footballBasketHappoPrefabController = loc.Character("Basket Happo", payoff.basketAnimation.transform, new Vector3(-0.6f, 0f, 0f), HappoType.Party);
            payoff.basketAnimation.happoPrefabController = payoff.footballBasketHappoPrefabController;
            payoff.footballBasketHappoPrefabController.gameObject.SetActive(false);
            payoff.penaltyHappoPrefabController = loc.Character("Penalty Happo", t, Vector3.zero, HappoType.Party);
            // Created at the payoff's origin, then moved to a world position.
            payoff.penaltyHappoPrefabController.transform.position = new Vector3(-0.5f, 0f, 2.2f);
            payoff.penaltyHappoPrefabController.gameObject.SetActive(false);
            payoff.taskHappoPrefabController = loc.Character("Goalkeeper", t, Vector3.zero, HappoType.Party, typeof(GoalkeeperColliderSetter));
            // The goalkeeper stands at z 7.9, just behind the goal at 7.7.
            payoff.taskHappoPrefabController.transform.position = new Vector3(0f, 0f, 7.9f);
            payoff.footballMovementSpline = Spline("FootballSpline", t, new Vector3(0f, 0.22f, -7.6f), new Vector3(0f, 1.2f, -5f), new Vector3(0f, 0.22f, -2.5f));
            // With the spline at z 10.2 its anchors land at z 2.6 (the ball spot), 5.2 (the arc's
            // top, 1.2 high) and 7.7 (the goal).
            payoff.footballMovementSpline.transform.position = new Vector3(0f, 0f, 10.2f);
            // Three balls are pooled and start inactive; the first also serves as the prefab.
            payoff.footballPool = new Football[3];
            for (int i = 0; i < 3; i++)
            {
                var ball = Player.Build.Add<Football>("Football" + i, t);
                ball.tag = "Football";
                ball.rb = ball.gameObject.AddComponent<Rigidbody>();
                // A radius of 0.11 makes each ball 0.22 across.
                ball.gameObject.AddComponent<SphereCollider>().radius = 0.11f;
                ball.gameObject.AddComponent<FootballAudio>();
                ball.gameObject.SetActive(false);
                payoff.footballPool[i] = ball;
            }
            payoff.footballPrefab = payoff.footballPool[0];
            payoff.footballAimer = Player.Build.Add<FootballAimer>("Aimer", t);
            payoff.footballAimer.transform.position = new Vector3(0f, 0.3f, 2.6f);
            // The 180° turn about y is what makes the arrow's positive angle point right on
            // screen.
            payoff.footballAimer.transform.eulerAngles = new Vector3(0f, 180f, 0f);
            payoff.footballAimer.aimSprite = payoff.footballAimer.gameObject.AddComponent<SpriteRenderer>();
            var goalMouth = Player.Build.Add<ScoreGoalCollider>("GoalMouth", t);
            goalMouth.payoff = payoff;
            // The trigger spans x -2..2, y 0..1.6 and z 8.2..8.8, behind the goal line at 7.7.
            goalMouth.transform.position = new Vector3(0f, 0.8f, 8.5f);
            var trigger = goalMouth.gameObject.AddComponent<BoxCollider>();
            trigger.size = new Vector3(4f, 1.6f, 0.6f);
            trigger.isTrigger = true;
            var bush = Player.Build.Add<FootballBushScaler>("Bush", t);
            bush.transform.position = new Vector3(3f, 0.5f, 8.6f);
            bush.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // Depth 2 lets Fill create the score board's text objects, which the next line writes
            // "00" into.
            payoff.scoreBoard = Player.Build.Fill(Player.Build.Add<FootballScoreBoard>("ScoreBoard", t));
            payoff.scoreBoard.homeText.text = payoff.scoreBoard.awayText.text = "00";
            // Runs after every explicit assignment, so only the payoff's still unset references
            // are filled.
            Player.Build.Fill(payoff, 2);
        }

        // The podium far behind the pitch, with its own camera and three characters; the trophy goes to first place.
        static FootballPostCutscene Podium(Location loc)
        {
            var post = Player.Build.Add<FootballPostCutscene>("PostCutscene");
            post.transform.position = new Vector3(0f, 0f, 20f);
            // The camera is made at the world origin, then placed relative to the podium, ending
            // at world (0, 1.5, 17.5).
            post.viewCamera = Player.Build.Camera("Podium Camera", Vector3.zero, false, post.transform);
            post.viewCamera.transform.localPosition = new Vector3(0f, 1.5f, -2.5f);
            post.podium = Player.Build.Go("Podium", post.transform);
            post.trophyPropTransform = Player.Build.Go("Trophy", post.transform).transform;
            post.happoPrefabControllers = new HappoPrefabController[3];
            post.happoBoneLookAts = new BoneLookAt[3];
            for (int i = 0; i < 3; i++)
            {
                // Places are centred at x 0, -1 and 1 and raised 0.6, 0.4 and 0.2, so first place
                // stands in the middle and highest.
                var happo = loc.Character("Podium Happo" + (i + 1), post.transform, new Vector3(new[] { 0f, -1f, 1f }[i], 0.6f - 0.2f * i, 0f), HappoType.Party, typeof(BoneLookAt));
                post.happoPrefabControllers[i] = happo;
                post.happoBoneLookAts[i] = happo.GetComponent<BoneLookAt>();
            }
            return post;
        }
    }
}
