using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Player.Commands;

namespace Tests
{
    public class PartyTests
    {
        // Screen points of the DJ desk seen from above: slider 1's bottom end, and a line across the record.
        static readonly Vector2 SliderBottom = new Vector2(539f, 400f);
        static readonly Vector2 RecordLeft = new Vector2(1160f, 560f), RecordRight = new Vector2(1320f, 560f);

        static PartyScreen Load(bool skipCutscene = true)
        {
            Harness.Boot(1, ("seen_gdpr_popup", 1));
            GameConfig.skipCutscene = skipCutscene;
            SceneManager.LoadScene("Party");
            EngineHost.RunSeconds(1f);
            return Object.FindObjectOfType<PartyScreen>();
        }

        static void Run(params string[] lines)
        {
            var commands = new Player.Commands();
            foreach (string line in lines)
            {
                commands.Run(line);
            }
        }

        static void TapButton(PartyScreen screen)
        {
            Assert.True(screen.completeButton.gameObject.activeInHierarchy);
            Tap(ScreenPointOf("CompleteButton"));
        }

        [Fact]
        public void RoomLightsTilesUnderCharactersAndAnswersTaps()
        {
            PartyScreen screen = Load();
            Assert.IsType<MusicTask>(screen.tasks[0]);
            Assert.IsType<PlaceBuntingTask>(screen.tasks[1]);
            Assert.IsType<PartyPayoff>(screen.payoff);
            Assert.Equal(5f, screen.confettiPS.emissionRate);
            Assert.All(screen.additionalPartyDecorations, d => Assert.False(d.activeSelf));
            Assert.True(screen.happos[0].transform.FindDeepChild("Ankle_R").GetComponent<SphereCollider>().isTrigger);

            var lit = screen.discoFloorTiles.Where(t => t.GetActiveColour() != Color.white).ToList();
            Assert.NotEmpty(lit);
            Assert.All(lit, t => Assert.DoesNotContain(t.GetActiveColour(), t.neighbouringFloorTiles.Select(n => n.GetActiveColour())));

            var projector = Object.FindObjectOfType<PartyProjectorScreen>();
            Tap(ScreenPointOf("ProjectorScreen"));
            Assert.Same(projector.projectorImages[1], projector.screenRenderer.material.GetTexture("_MainTex"));
            Assert.True(Harness.Logged("[audio] play party_projector_change_slide"));

            var spotlight = Object.FindObjectOfType<TappableSpotlight>();
            Renderer bulb = spotlight.GetComponent<Renderer>();
            Tap(ScreenPointOf("Spotlight"));
            Assert.Equal(spotlight.bulbColours[0], bulb.materials[1].color);
            Tap(ScreenPointOf("Spotlight"));
            Assert.Equal(Color.white, bulb.materials[1].color);
            Assert.True(Harness.Logged("[audio] play party_disco_light_off"));
        }

        [Fact]
        public void MixerPlaysSlidersScratchesAndLeavesTracksQuiet()
        {
            PartyScreen screen = Load();
            var task = (MusicTask)screen.tasks[0];
            Run("tap DJBooth", "wait 2");
            Assert.True(Harness.Logged("[audio] play party_dj_track_drums"));
            Assert.False(screen.completeButton.gameObject.activeInHierarchy);

            Drag(ScreenPointOf("Handle1"), SliderBottom, 0.5f);
            Assert.InRange(task.sliders[0].Value, 0.95f, 1f);
            Assert.Equal(0f, task.sliders[1].Value);
            Assert.InRange(task.sliders[0].handle.localPosition.z, -0.3f, -0.27f);

            float before = task.deck.deck.localEulerAngles.y;
            Drag(RecordLeft, RecordRight, 1.2f);
            Assert.True(Harness.Logged("[audio] play party_dj_scratch_up"));
            Assert.True(Harness.Logged("[audio] play music_scrub_forward"));
            Assert.NotEqual(before, task.deck.deck.localEulerAngles.y);
            before = task.deck.deck.localEulerAngles.y;
            EngineHost.RunSeconds(1f);
            Assert.InRange(Mathf.DeltaAngle(before, task.deck.deck.localEulerAngles.y), 44f, 46f);

            Run("tap DJButton2", "wait 1.5");
            Assert.True(Harness.Logged("[audio] play party_dj_button_02"));
            TapButton(screen);
            Assert.True(task.completed);
            Assert.Equal(10f, screen.confettiPS.emissionRate);
            Assert.True(task.speakerAnimations[0].isPlaying);
            var audio = (AudioObject)typeof(MusicSlider).GetField("audioObject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(task.sliders[0]);
            Assert.InRange(audio.volume, 0.39f, 0.41f);
        }

        static int Ropes()
        {
            return Object.FindObjectsOfType<BuntingSpline>().Count(b => !(b is BuntingSplineDecoration));
        }

        [Fact]
        public void BuntingHangsRopesBetweenPointsAndCancelsBadDrops()
        {
            PartyScreen screen = Load();
            var task = (PlaceBuntingTask)screen.tasks[1];
            Run("tap BuntingBox", "wait 4");
            BuntingSnapPoint[] p = task.snapPoints;

            Run("drag SnapPoint1 SnapPoint2", "tap SnapPoint2", "tap SnapPoint3", "drag SnapPoint5 SnapPoint6", "wait 0.5");
            Assert.Equal(3, Ropes());
            Assert.True(p[1].IsFull());
            Assert.True(p[1].pinModel.activeSelf);
            Assert.True(p[0].IsConnectedToSnapPoint(p[1]));

            Vector2 seven = ScreenPointOf("SnapPoint7");
            EngineHost.SetMouse(seven, true);
            EngineHost.Step();
            EngineHost.SetMouse(seven + new Vector2(200f, 0f), true);
            EngineHost.Step(3);
            EngineHost.SetMouse(seven, true);
            EngineHost.Step();
            EngineHost.SetMouse(seven, false);
            EngineHost.Step(2);
            Run("drag SnapPoint6 SnapPoint5", "drag SnapPoint8 960 540", "drag SnapPoint1 SnapPoint2", "wait 0.5");
            Assert.Equal(3, Ropes());
            Assert.Equal(0, p[6].GetCurrentAnchorCount());
            Assert.Equal(0, p[7].GetCurrentAnchorCount());
            Assert.Equal(1, p[0].GetCurrentAnchorCount());

            BuntingSpline rope = Object.FindObjectsOfType<BuntingSpline>().First(b => b.GetStartSnapPoint() == p[0]);
            var line = new Vector3[rope.lineRenderer.positionCount];
            rope.lineRenderer.GetPositions(line);
            float length = 0f;
            for (int i = 1; i < line.Length; i++)
            {
                length += Vector3.Distance(line[i - 1], line[i]);
            }
            var flags = rope.GetComponentsInChildren<BuntingFlag>().Where(f => f.gameObject.activeSelf).ToList();
            Assert.Equal(Mathf.FloorToInt(length / 60f) - 2, flags.Count);
            Quaternion was = flags[0].transform.rotation;
            EngineHost.RunSeconds(0.3f);
            Assert.NotEqual(was, flags[0].transform.rotation);

            Run("tap SnapPoint4", "wait 1");
            TapButton(screen);
            Assert.True(task.completed);
            Assert.All(screen.additionalPartyDecorations, d => Assert.True(d.activeSelf));
            Assert.True(screen.additionalPartyDecorations[0].GetComponentsInChildren<BuntingFlag>().Length > 1);

            // The point tapped before leaving is let go: a rope dropped on it next time hangs there.
            Run("tap BuntingBox", "wait 4", "drag SnapPoint3 SnapPoint4", "wait 0.5");
            Assert.True(p[2].IsConnectedToSnapPoint(p[3]));
        }

        [Fact]
        public void PumpGivesBalloonsToPlaceScrollAndPop()
        {
            PartyScreen screen = Load();
            Run("wait 3", "drag PumpBalloonArea 700 750");
            PartyBalloon placed = Object.FindObjectsOfType<PartyBalloon>().Single();
            Assert.Equal(PartyBalloon.BalloonState.Detached, placed.currentState);
            Run("wait 2.2");
            Assert.Equal(2, Object.FindObjectsOfType<PartyBalloon>().Length);
            Assert.True(Harness.Logged("[audio] play party_balloon_inflate"));

            Drag(new Vector2(700f, 750f), new Vector2(60f, 750f), 1.5f);
            Assert.True(screen.mainCamera.transform.position.x < -0.2f);
            Vector2 at = screen.mainCamera.WorldToScreenPoint(placed.transform.position);
            Tap(at);
            Assert.Equal(PartyBalloon.BalloonState.Popped, placed.currentState);
            Assert.Contains(EngineHost.Records, r => r.StartsWith("[audio] play party_balloon_release_0"));
            EngineHost.RunSeconds(2.5f);
            Assert.True(placed == null);
        }

        // The whole run: mix, hang three ropes, pop a balloon, open the crate, spin the ball, back to Main.
        public static readonly string[] Script =
        {
            "wait 12", "tap DJBooth", "wait 2", "drag Handle1 539 400", "drag 1160 560 1320 560 1.2", "tap DJButton1",
            "wait 2", "tap CompleteButton", "wait 2", "tap BuntingBox", "wait 4", "drag SnapPoint1 SnapPoint2",
            "tap SnapPoint2", "tap SnapPoint3", "drag SnapPoint5 SnapPoint6", "wait 2", "tap CompleteButton", "wait 4",
            "drag PumpBalloonArea 700 750", "wait 2.5", "tap 700 750", "wait 1", "drag Happo1 Crate 2", "wait 4", "tap DiscoBall",
            "tap Happo1", "wait 6", "tap CompleteButton", "wait 8",
        };

        [Fact]
        public void ScriptMixesHangsPopsDancesAndReturnsToMain()
        {
            PartyScreen screen = Load(false);
            var payoff = (PartyPayoff)screen.payoff;
            float crateX = 0f, ballSpin = 0f;
            EngineHost.FrameEnded += Watch;
            void Watch()
            {
                if (screen != null && screen.gameState == GameScreen.GameState.PrePayoff)
                {
                    crateX = Mathf.Max(crateX, screen.mainCamera.transform.position.x);
                }
            }
            try
            {
                Run(Script.Take(24).ToArray());
                Assert.True(payoff.discoBall.activeSelf);
                Assert.Equal(new Vector3(0f, 2.2f, -1.5f), payoff.discoBall.transform.localPosition);
                Assert.Equal(payoff.anchorPositions[0], screen.happos[0].transform.parent);
                float y = payoff.discoBall.transform.localEulerAngles.y;
                Run(Script[24]);
                ballSpin = Mathf.DeltaAngle(y, payoff.discoBall.transform.localEulerAngles.y);
                Run(Script.Skip(25).ToArray());
            }
            finally
            {
                EngineHost.FrameEnded -= Watch;
            }
            Assert.True(crateX > 2f);
            Assert.InRange(ballSpin, 20f, 60f);
            string[] steps =
            {
                "[audio] play party_dj_scratch_up", "[analytics] TrackAction completed_task task_name=party_music",
                "[audio] play party_bunting_end", "[animator] Crate Drop",
                "[analytics] TrackAction completed_task task_name=party_bunting", "[audio] play party_balloon_grab", "[animator] Happo_Party OpenCrate",
                "[animator] Crate Open", "[audio] play party_mirror_ball_drop", "[audio] play party_mirror_ball_spin",
                "[analytics] TrackAction completed_task task_name=party_payoff", "[scene] unload Party", "[scene] load Main (additive)",
            };
            int last = -1;
            foreach (string step in steps)
            {
                int at = EngineHost.Records.FindIndex(last + 1, r => r == step);
                Assert.True(at > last, step);
                last = at;
            }
            Assert.Equal(3, EngineHost.Records.Count(r => r == "[audio] play party_bunting_end"));
            Assert.Contains(EngineHost.Records, r => r.StartsWith("[audio] play party_balloon_release_0"));
            Assert.Contains(EngineHost.Records, r => r.StartsWith("[animator] Happo_Party dance"));
        }

        [Fact]
        public void PumpRefillsWhenEnabledAgainWithTheChosenShape()
        {
            Load();
            var pump = Object.FindObjectOfType<BalloonSpawner>();
            pump.SetBalloonPrefabIndex(HappoType.Super);
            pump.enabled = false;
            EngineHost.Step();
            Assert.Empty(Object.FindObjectsOfType<PartyBalloon>());
            pump.enabled = true;
            EngineHost.RunSeconds(1f);
            PartyBalloon balloon = Object.FindObjectsOfType<PartyBalloon>().Single();
            Assert.Same(pump.pumpBalloonHolder.transform, balloon.transform.parent);
            Assert.All(new[] { balloon, pump.SpawnBalloon(), pump.SpawnBalloon(), pump.SpawnBalloon() }, b => Assert.StartsWith("Balloon2", b.name));
        }
    }
}
