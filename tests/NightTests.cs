/*
 * Plays the night scene with simulated keys and mouse and checks the story zones, the shortcut-key
 * effects and their reset, and the player's movement, crouch, held item and chair dragging. Zones
 * are reached by holding W or D or by placing the player directly, and a zone counts as fired
 * while its light is enabled. Effects are read through the Fade float and playing flag of named
 * VisualEffect objects and the intensity and enabled state of named lights, sampled after fixed
 * Run times.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.VFX;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    public sealed class NightTests
    {
        static VisualEffect Vfx(string name) => Find<VisualEffect>(name);
        static float Fade(string name) => Vfx(name).GetFloat("Fade");
        static Light Lamp(string name) => Find<Light>(name);
        static Transform Player => Find<CharacterController>().transform;
        /// <summary>
        /// Hold keeps the key down for the whole Run and releases it without another step; Press
        /// holds it for exactly one frame, enough for a key-down read.
        /// </summary>
        static void Hold(KeyCode key, float seconds) { EngineHost.SetKey(key, true); EngineHost.Run(seconds); EngineHost.SetKey(key, false); }
        static void Press(KeyCode key) { EngineHost.SetKey(key, true); EngineHost.Step(); EngineHost.SetKey(key, false); }
        static bool Fired(int zone) => Lamp("Story Zone " + zone + " Light").enabled;

        [Fact]
        public void WalkingIntoZoneOnePlaysItsStageAndZoneTwoClosesIt()
        {
            ExampleScenes.Start("Scene_Night");
            // 0.8 s of W from the start reaches zone 1.
            Hold(KeyCode.W, 0.8f);
            var ui = Find<NightMonologueUI>();
            var caption = ui.GetComponentInChildren<Text>();
            var voice = ui.GetComponent<AudioSource>();
            // Caption and voice start at once, while the zone light is still fading between 0 and
            // 2 and Spirit 0 has not begun.
            Assert.Equal("夜深了，院子里只剩虫鸣。", caption.text);
            Assert.True(voice.isPlaying);
            Assert.Equal("独白配音 1", voice.clip.name);
            Assert.InRange(Lamp("Story Zone 1 Light").intensity, 0.01f, 1.99f);
            Assert.True(Find<Transform>("Story Zone 1 Prop").gameObject.activeSelf);
            Assert.Equal(0f, Fade("Spirit 0"));
            // 0.7 s later the caption group is fully shown, the light at 2 and the effects fading
            // in.
            EngineHost.Run(0.7f);
            Assert.Equal(1f, ui.GetComponentInChildren<CanvasGroup>().alpha);
            Assert.Equal(2f, Lamp("Story Zone 1 Light").intensity);
            Assert.True(Fade("Spirit 0") > 0f && Fade("Holo") > 0f && Fade("Fading Mist") > 0f);
            // After 2 s more the caption has moved on and the voice clip has ended.
            EngineHost.Run(2f);
            Assert.Equal("奶奶以前总在这棵树下等我回家。", caption.text);
            Assert.False(voice.isPlaying);
            EngineHost.Run(1f);
            var holo = Fade("Holo");
            // Entering zone 2 closes zone 1's stage: its light is disabled though its intensity
            // stays 2, its prop hides and Holo fades down; the ceiling lamp is on 0.6 s later.
            Hold(KeyCode.W, 1f);
            Assert.True(Fired(2));
            Assert.Equal("屋里的灯，还是她留的那两盏。", caption.text);
            Assert.False(Fired(1));
            Assert.Equal(2f, Lamp("Story Zone 1 Light").intensity);
            Assert.False(Find<Transform>("Story Zone 1 Prop").gameObject.activeSelf);
            Assert.True(Fade("Holo") < holo);
            Assert.Equal(0f, Fade("Spirit 0"));
            EngineHost.Run(0.6f);
            Assert.True(Lamp("Ceiling Lamp").enabled);
        }

        [Fact]
        public void OrderedZonesWaitForTheirStepWhileIndependentOnesFireAnyTime()
        {
            ExampleScenes.Start("Scene_Night");
            // Zone 2 entered first does not fire, since it waits for zone 1.
            Player.position = Find<NightStoryTriggerZone>("Story Zone 2").transform.position;
            EngineHost.Run(1f);
            Assert.False(Fired(2));
            Player.position = Vector3.zero;
            // Zone 3 to the right fires with no order; entering zone 1 then closes zone 3, and
            // zone 2 fires once zone 1 has.
            Hold(KeyCode.D, 0.8f);
            Assert.True(Fired(3));
            Player.position = Find<NightStoryTriggerZone>("Story Zone 1").transform.position;
            EngineHost.Run(0.05f);
            Assert.True(Fired(1));
            Assert.False(Fired(3));
            Player.position = Find<NightStoryTriggerZone>("Story Zone 2").transform.position;
            EngineHost.Run(0.05f);
            Assert.True(Fired(2));
        }

        [Fact]
        public void ZonesWaitOutTransitionsAndLeavingCancelsTheWait()
        {
            ExampleScenes.Start("Scene_Night");
            var transition = new GameObject("Transition").AddComponent<DeskSceneTransition>();
            // The transitioning field, set through SceneKit, holds zones back while true.
            SceneKit.Set(transition, "transitioning", true);
            Hold(KeyCode.W, 0.8f);
            Assert.False(Fired(1));
            SceneKit.Set(transition, "transitioning", false);
            // One step after it turns false, the waiting zone fires.
            EngineHost.Step();
            Assert.True(Fired(1));
            SceneKit.Set(transition, "transitioning", true);
            Player.position = Vector3.zero;
            // Entering zone 3 and leaving it before the transition ends cancels its wait, so it
            // never fires and zone 1 stays on.
            Hold(KeyCode.D, 0.8f);
            Hold(KeyCode.A, 0.8f);
            SceneKit.Set(transition, "transitioning", false);
            EngineHost.Run(0.5f);
            Assert.False(Fired(3));
            Assert.True(Fired(1));
        }

        [Fact]
        public void ZonesStayQuietOutsideSceneNight()
        {
            ExampleScenes.Start("Scene_Night");
            // Built by the same NightScene.Build under another name, the scene fires no zone and
            // has no monologue UI.
            EngineHost.RegisterScene("Scene_Other", NightScene.Build);
            SceneManager.LoadScene("Scene_Other");
            Hold(KeyCode.W, 0.8f);
            EngineHost.Run(1f);
            Assert.False(Fired(1));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<NightMonologueUI>(true));
        }

        [Fact]
        public void ClosingAStageDuringItsActionDelayStartsNoEffect()
        {
            ExampleScenes.Start("Scene_Night");
            Hold(KeyCode.W, 0.8f);
            Assert.True(Fired(1));
            // Moving to zone 3 closes zone 1 within 0.05 s, before its delayed effects begin; two
            // seconds later none of them has started.
            Player.position = Find<NightStoryTriggerZone>("Story Zone 3").transform.position;
            EngineHost.Run(0.05f);
            Assert.False(Fired(1));
            EngineHost.Run(2f);
            Assert.Equal(0f, Fade("Holo"));
            Assert.False(Vfx("Fading Mist").playing);
            Assert.False(Vfx("Spirit 0").playing);
        }

        [Fact]
        public void RouterWarnsWhenNoComponentMatchesItsKey()
        {
            ExampleScenes.Start("Scene_Night");
            // Trigger on Key3 gives an empty result and logs a warning naming Alpha3 when no
            // active component answers that key.
            var log = Log(() => Assert.Empty(NightShortcutRouter.Trigger(NightShortcutAction.Key3)));
            Assert.Contains("warning: 剧情触发区：没有找到按键 Alpha3 对应的活动效果组件。", log);
        }

        [Fact]
        public void KeyZeroFadesTheLightSwitchLightsInOverFadeInDurationAndOutOnTheNextPress()
        {
            ExampleScenes.Start("Scene_Night");
            // One step first, so the lamp's start state is set: off.
            EngineHost.Step();
            Assert.False(Lamp("Ceiling Lamp").enabled);
            // 0.75 s after the press the intensity is between 0.5 and 2.5; by 1.55 s it is at the
            // full 3 and the wall lamp at 1.5. The next press fades out the same way and ends with
            // both disabled.
            Press(KeyCode.Alpha0);
            EngineHost.Run(0.75f);
            Assert.True(Lamp("Ceiling Lamp").enabled);
            Assert.InRange(Lamp("Ceiling Lamp").intensity, 0.5f, 2.5f);
            EngineHost.Run(0.8f);
            Assert.Equal(3f, Lamp("Ceiling Lamp").intensity);
            Assert.Equal(1.5f, Lamp("Wall Lamp").intensity);
            Press(KeyCode.Alpha0);
            EngineHost.Run(0.75f);
            Assert.InRange(Lamp("Ceiling Lamp").intensity, 0.5f, 2.5f);
            EngineHost.Run(0.8f);
            Assert.False(Lamp("Ceiling Lamp").enabled || Lamp("Wall Lamp").enabled);
        }

        [Fact]
        public void KeyOneShowsEffectsInSequenceAndHidesThemInReverse()
        {
            ExampleScenes.Start("Scene_Night");
            Press(KeyCode.Alpha1);
            // Effects start in turn: after 0.3 s Spirit 0 plays and fades in while Spirit 2 has
            // not started, and Fading Mist and Holo are already fading in.
            EngineHost.Run(0.3f);
            Assert.True(Vfx("Spirit 0").playing && Fade("Spirit 0") > 0f);
            Assert.False(Vfx("Spirit 2").playing);
            Assert.Equal(0f, Fade("Spirit 2"));
            Assert.True(Fade("Fading Mist") > 0f && Fade("Holo") > 0f);
            EngineHost.Run(3f);
            Assert.All(new[] { "Spirit 0", "Spirit 1", "Spirit 2", "Fading Mist", "Holo" }, n => Assert.Equal(1f, Fade(n)));
            // Hiding runs in reverse: the later effects fade first while Spirit 0 still shows at
            // 1.
            Press(KeyCode.Alpha1);
            EngineHost.Run(0.2f);
            Assert.True(Fade("Spirit 2") < 1f && Fade("Fading Mist") < 1f && Fade("Holo") < 1f);
            Assert.Equal(1f, Fade("Spirit 0"));
            EngineHost.Run(2f);
            Assert.All(new[] { "Spirit 0", "Spirit 1", "Spirit 2", "Fading Mist", "Holo" }, n => Assert.Equal(0f, Fade(n)));
            Assert.False(Vfx("Spirit 0").playing || Vfx("Fading Mist").playing);
        }

        [Fact]
        public void AToggleDuringAnAnimationIsQueuedAndASecondPressCancelsIt()
        {
            ExampleScenes.Start("Scene_Night");
            Press(KeyCode.Alpha1);
            EngineHost.Run(0.5f);
            // A press 0.5 s into showing is queued: showing completes and hiding has begun by 3.4
            // s, and everything is hidden 2.5 s later.
            Press(KeyCode.Alpha1);
            EngineHost.Run(2.9f);
            Assert.Equal(1f, Fade("Spirit 0"));
            Assert.True(Fade("Spirit 2") < 1f && Fade("Fading Mist") < 1f);
            EngineHost.Run(2.5f);
            Assert.Equal(0f, Fade("Spirit 0"));
            Press(KeyCode.Alpha1);
            EngineHost.Run(0.5f);
            // Two more presses during the animation cancel each other, so it ends fully shown.
            Press(KeyCode.Alpha1);
            Press(KeyCode.Alpha1);
            EngineHost.Run(4f);
            Assert.Equal(1f, Fade("Spirit 0"));
            Assert.Equal(1f, Fade("Fading Mist"));
        }

        [Fact]
        public void KeyTwoGathersFirefliesInTurnAndScattersThemInReverse()
        {
            ExampleScenes.Start("Scene_Night");
            // Elders gather one after another, each earlier one ahead of the next.
            Press(KeyCode.Alpha2);
            EngineHost.Run(1f);
            Assert.True(Fade("Elder 0") > Fade("Elder 1") && Fade("Elder 1") > 0f);
            Assert.Equal(0f, Fade("Elder 3"));
            EngineHost.Run(6.5f);
            var first = Vfx("Elder 0");
            Assert.Equal(1f, first.GetFloat("Fade"));
            // Gathered, Elder 0 has turbulence 0.12 while Elder 3 has 0; both share particle size
            // 0.018.
            Assert.Equal(0.12f, first.GetFloat("TurbulenceStrength"), 4);
            Assert.Equal(0.018f, first.GetFloat("ParticleSize"), 4);
            Assert.Equal(1f, first.GetFloat("Alpha"));
            Assert.Equal(0.018f, Vfx("Elder 3").GetFloat("ParticleSize"), 4);
            Assert.Equal(0f, Vfx("Elder 3").GetFloat("TurbulenceStrength"));
            // Scattering runs in reverse: Elder 3 fades first while Elder 0 stays at 1.
            Press(KeyCode.Alpha2);
            EngineHost.Run(1f);
            Assert.True(Fade("Elder 3") < 1f);
            Assert.Equal(1f, Fade("Elder 0"));
        }

        [Fact]
        public void KeyLFlickersTheLanternsPutsThemOutTogetherAndRelightsThemOneByOne()
        {
            ExampleScenes.Start("Scene_Night");
            // Lanterns flicker on their own within 0.8 to 1.5, so readings half a second apart
            // differ.
            EngineHost.Run(0.5f);
            var lights = Find<LanternGroupController>().GetComponentsInChildren<Light>(true);
            var before = lights[0].intensity;
            EngineHost.Run(0.5f);
            Assert.NotEqual(before, lights[0].intensity);
            Assert.All(lights, l => Assert.InRange(l.intensity, 0.8f, 1.5f));
            // L dims them all to 0.3 to 0.8 within a second, then all are out by 2.1 s.
            Press(KeyCode.L);
            EngineHost.Run(1f);
            Assert.All(lights, l => Assert.InRange(l.intensity, 0.3f, 0.8f));
            EngineHost.Run(1.1f);
            Assert.All(lights, l => Assert.False(l.enabled));
            // The next L relights them one by one: the first after 0.1 s, the third not yet.
            Press(KeyCode.L);
            EngineHost.Run(0.1f);
            Assert.True(lights[0].enabled);
            Assert.False(lights[2].enabled);
            EngineHost.Run(2.5f);
            Assert.All(lights, l => Assert.InRange(l.intensity, 0.8f, 1.5f));
            // Two quick presses leave them all lit at full range.
            Press(KeyCode.L);
            EngineHost.Run(0.1f);
            Press(KeyCode.L);
            EngineHost.Run(3f);
            Assert.All(lights, l => Assert.True(l.enabled && l.intensity >= 0.8f));
        }

        [Fact]
        public void KeyEqualsBlendsFromNightToDay()
        {
            ExampleScenes.Start("Scene_Night");
            // After one step: night skybox, sun off, moon at 15.
            EngineHost.Step();
            var blend = Find<DayNightSwitch>();
            Assert.Same(blend.skyboxNight, RenderSettings.skybox);
            Assert.False(blend.sunLight.enabled);
            Assert.Equal(15f, blend.moonLight.intensity);
            // Counting environment updates checks that the skybox swap causes exactly one.
            var updates = DynamicGI.environmentUpdates;
            Press(KeyCode.Equals);
            // The sun turns on before the skybox switches, which happens between 1.4 s and 1.6 s.
            EngineHost.Run(1.4f);
            Assert.Same(blend.skyboxNight, RenderSettings.skybox);
            Assert.True(blend.sunLight.enabled);
            EngineHost.Run(0.2f);
            Assert.Same(blend.skyboxDay, RenderSettings.skybox);
            Assert.Equal(updates + 1, DynamicGI.environmentUpdates);
            // By 3.1 s every light, ambient, fog and post value has reached its day target.
            EngineHost.Run(1.5f);
            blend.postProcessVolume.profile.TryGet(out ColorAdjustments color);
            blend.postProcessVolume.profile.TryGet(out Bloom bloom);
            Assert.Equal(1.2f, blend.sunLight.intensity, 2);
            Assert.Equal(0f, blend.moonLight.intensity, 2);
            Assert.Equal(1f, blend.indoorLights[0].intensity, 2);
            Assert.Equal(0.6f, RenderSettings.ambientLight.r, 2);
            Assert.Equal(0.7f, RenderSettings.fogColor.r, 2);
            Assert.Equal(0.01f, RenderSettings.fogDensity, 2);
            Assert.Equal(0.5f, color.postExposure.value, 2);
            Assert.Equal(10f, color.contrast.value, 1);
            Assert.Equal(15f, color.saturation.value, 1);
            Assert.Equal(0.3f, bloom.intensity.value, 2);
        }

        [Fact]
        public void ResetFromZonePutsEveryEffectBackAtOnce()
        {
            ExampleScenes.Start("Scene_Night");
            EngineHost.Step();
            // All five keys go down on the same step, then 1.6 s lets every effect get under way.
            foreach (var key in new[] { KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.L, KeyCode.Equals }) EngineHost.SetKey(key, true);
            EngineHost.Step();
            EngineHost.Run(1.6f);
            // Each reset takes effect with no step after it.
            Find<LightSwitch>().ResetFromZone();
            Find<VFXSequenceController>().ResetAll();
            Find<FadeController>().ResetFromZone();
            Find<HoloController>().ResetFromZone();
            Find<FireflyElderGatherController>().ResetFromZone();
            Find<LanternGroupController>().ResetFromZone();
            Find<DayNightSwitch>().ResetFromZone();
            // Checked right away and again after 3 s, so nothing resumes after the reset.
            for (var settle = 0; settle < 2; settle++)
            {
                Assert.False(Lamp("Ceiling Lamp").enabled);
                // The ceiling lamp is off yet its intensity is back at 3.
                Assert.Equal(3f, Lamp("Ceiling Lamp").intensity);
                Assert.All(new[] { "Spirit 0", "Spirit 2", "Fading Mist", "Holo", "Elder 0", "Elder 3" }, n => Assert.Equal(0f, Fade(n)));
                Assert.False(Vfx("Spirit 0").playing || Vfx("Fading Mist").playing || Vfx("Elder 0").playing);
                Assert.All(Find<LanternGroupController>().GetComponentsInChildren<Light>(true), l => Assert.False(l.enabled));
                Assert.Same(Find<DayNightSwitch>().skyboxNight, RenderSettings.skybox);
                Assert.False(Lamp("Sun").enabled);
                Assert.Equal(15f, Lamp("Moon").intensity);
                EngineHost.Run(3f);
            }
        }

        [Fact]
        public void PlayerWalksCrouchesAndTheHeldItemBobsAndSways()
        {
            ExampleScenes.Start("Scene_Night");
            var item = Find<ItemBobbing>().transform;
            var rest = item.localPosition;
            // 0.4 s of W moves the held item off rest and the player 2 units on z, 5 per second.
            EngineHost.SetKey(KeyCode.W, true);
            EngineHost.Run(0.4f);
            Assert.NotEqual(rest, item.localPosition);
            EngineHost.SetKey(KeyCode.W, false);
            Assert.Equal(2f, Player.position.z, 1);
            // Arrows and WASD both move the player; e.g. Down for 0.4 s takes z from 2 to 0, and
            // the whole sequence nets to x -1, z 0.
            Hold(KeyCode.DownArrow, 0.4f);
            Hold(KeyCode.D, 0.2f);
            Hold(KeyCode.LeftArrow, 0.4f);
            Hold(KeyCode.UpArrow, 0.2f);
            Hold(KeyCode.S, 0.2f);
            Hold(KeyCode.RightArrow, 0.2f);
            Hold(KeyCode.A, 0.2f);
            Assert.Equal(-1f, Player.position.x, 1);
            Assert.Equal(0f, Player.position.z, 1);
            // After a second standing, the item is back within 0.001.
            EngineHost.Run(1f);
            Assert.True((item.localPosition - rest).magnitude < 0.001f);
            var root = Find<CameraCrouch>().cameraRoot;
            // Holding LeftControl lowers the camera root from 1.6 to 0.8; half a second after
            // release it is back.
            Hold(KeyCode.LeftControl, 0.5f);
            Assert.Equal(0.8f, root.localPosition.y, 1);
            EngineHost.Run(0.5f);
            Assert.Equal(1.6f, root.localPosition.y, 1);
            // A pointer 100 px right of centre sways the item 0.5 to 20 degrees on y in one frame;
            // it settles within a second.
            EngineHost.SetMousePosition(new Vector2(1060f, 540f));
            EngineHost.Step();
            Assert.InRange(item.localEulerAngles.y, 0.5f, 20f);
            EngineHost.Run(1f);
            Assert.True(Quaternion.Angle(item.localRotation, Quaternion.identity) < 0.1f);
        }

        [Fact]
        public void HoldingTheLeftButtonOnTheChairDragsItAlong()
        {
            ExampleScenes.Start("Scene_Night");
            var chair = Find<NightMovableChair>();
            // With reach 1 holding the button does not grab, so the body stays kinematic; at 2.8
            // it grabs, turns non-kinematic and lifts to 0.52 to 0.7.
            chair.maximumReach = 1f;
            EngineHost.SetMouseButton(0, true);
            EngineHost.Run(0.5f);
            Assert.True(chair.Body.isKinematic);
            chair.maximumReach = 2.8f;
            EngineHost.Run(1f);
            Assert.False(chair.Body.isKinematic);
            Assert.InRange(chair.Body.position.y, 0.52f, 0.7f);
            // Walking with it carries it beyond z 2.
            Hold(KeyCode.W, 0.5f);
            Assert.True(chair.Body.position.z > 2f);
            // On release it settles at y 0.5 with no constraints left.
            EngineHost.SetMouseButton(0, false);
            EngineHost.Run(2f);
            Assert.Equal(0.5f, chair.Body.position.y, 3);
            Assert.Equal(RigidbodyConstraints.None, chair.Body.constraints);
        }

        [Fact]
        public void TheOldChairInteractionObjectRemovesItself()
        {
            ExampleScenes.Start("Scene_Night");
            // One step is enough for the old component to remove itself.
            EngineHost.Step();
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<NightChairInteraction>(true));
        }
    }
}
