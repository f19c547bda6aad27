using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.VFX;
using static Example.SceneKit;

namespace Example
{
    /// <summary>Scene_Night in code. The player stands at the origin facing +z: W for about 0.7 s
    /// reaches zone 1 (step 1) and about 1.7 s zone 2 (step 2); D for about 0.7 s reaches the
    /// independent zone 3. The chair stands 1.5 m ahead, under the view's centre from the start.</summary>
    public static class NightScene
    {
        public static void Build()
        {
            var player = Node("Player", null, Vector3.zero);
            player.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
            player.AddComponent<PlayerMoveLogic>();
            var root = Node("PlayerCameraRoot", player.transform, new Vector3(0f, 1.6f, 0f));
            root.AddComponent<CameraCrouch>().cameraRoot = root.transform;
            var view = Node("Main Camera", root.transform, Vector3.zero);
            view.tag = "MainCamera";
            view.transform.localRotation = Quaternion.Euler(25f, 0f, 0f);
            view.AddComponent<Camera>();
            view.AddComponent<NightChairDrag>();
            var held = Node("Held Lantern", view.transform, new Vector3(0.3f, -0.3f, 0.6f));
            held.AddComponent<ItemBobbing>();
            held.AddComponent<ItemSway>();

            var sequence = Node("VFX Sequence", null, new Vector3(-3f, 0f, 6f)).AddComponent<VFXSequenceController>();
            for (var i = 0; i < 3; i++) Effect("Spirit " + i, sequence.transform, new Vector3(i, 1f, 0f), "Fade");
            Effect("Fading Mist", null, new Vector3(-3f, 0f, 8f), "Fade").gameObject.AddComponent<FadeController>();
            Node("Hologram", null, new Vector3(3f, 1f, 8f)).AddComponent<HoloController>().vfx = Effect("Holo", null, new Vector3(3f, 1f, 8f), "Fade");
            var elders = new VisualEffect[4];
            var fireflies = Node("Firefly Elders", null, new Vector3(0f, 2f, 14f));
            for (var i = 0; i < 4; i++)
                elders[i] = i == 3 ? Effect("Elder 3", fireflies.transform, new Vector3(i, 0f, 0f), "Fade", "ParticleSize", "Alpha")
                    : Effect("Elder " + i, fireflies.transform, new Vector3(i, 0f, 0f), "Fade", "TurbulenceStrength", "ParticleSize", "Alpha");
            Set(fireflies.AddComponent<FireflyElderGatherController>(), "elderEffects", elders);

            var lightSwitch = Node("Light Switch", null, new Vector3(0f, 3f, 10f)).AddComponent<LightSwitch>();
            Lamp("Ceiling Lamp", lightSwitch.transform, Vector3.zero, 3f);
            Lamp("Wall Lamp", lightSwitch.transform, new Vector3(2f, -1f, 0f), 1.5f);
            var lanterns = Node("Lanterns", null, new Vector3(5f, 2f, 5f)).AddComponent<LanternGroupController>();
            for (var i = 0; i < 3; i++) Lamp("Lantern Light", Node("Lantern " + i, lanterns.transform, new Vector3(0f, 0f, i * 2f)).transform, Vector3.zero, 1f);

            var dayNight = Node("Day Night", null, Vector3.zero).AddComponent<DayNightSwitch>();
            dayNight.sunLight = Lamp("Sun", dayNight.transform, new Vector3(0f, 50f, 0f), 1f);
            dayNight.sunLight.type = LightType.Directional;
            dayNight.moonLight = Lamp("Moon", dayNight.transform, new Vector3(0f, 40f, 0f), 15f);
            dayNight.moonLight.type = LightType.Directional;
            dayNight.indoorLights = new[] { Lamp("Hall Light", dayNight.transform, new Vector3(-4f, 3f, 2f), 10f), Lamp("Porch Light", dayNight.transform, new Vector3(4f, 3f, 2f), 4f) };
            dayNight.skyboxDay = Blank("Skybox Day");
            dayNight.skyboxNight = Blank("Skybox Night");
            var profile = new VolumeProfile { name = "Night Profile" };
            profile.Add<ColorAdjustments>(true);
            profile.Add<Bloom>(true);
            dayNight.postProcessVolume = Node("Global Volume", null, Vector3.zero).AddComponent<Volume>();
            dayNight.postProcessVolume.sharedProfile = profile;

            var voice = AudioClip.Create("独白配音 1", 88200, 1, 44100, false);
            var zone1 = Zone("Story Zone 1", new Vector3(0f, 0f, 5f), NightTriggerOrderMode.Ordered, 1, NightShortcutAction.Key1_VFX,
                Line("夜深了，院子里只剩虫鸣。", voice), Line("奶奶以前总在这棵树下等我回家。", null));
            zone1.onStageExit.AddListener(sequence.ResetAll);
            var zone2 = Zone("Story Zone 2", new Vector3(0f, 0f, 10f), NightTriggerOrderMode.Ordered, 2, NightShortcutAction.Key0_Lights,
                Line("屋里的灯，还是她留的那两盏。", null));
            zone2.onStageExit.AddListener(lightSwitch.ResetFromZone);
            var zone3 = Zone("Story Zone 3", new Vector3(5f, 0f, 0f), NightTriggerOrderMode.Independent, 1, NightShortcutAction.KeyL_Lanterns,
                Line("灯笼一盏一盏地暗了下去。", null));
            zone3.onStageExit.AddListener(lanterns.ResetFromZone);

            var chair = Item("Chair", null, new Vector3(0f, 0.5f, 1.5f), new Vector3(0.6f, 1f, 0.6f));
            chair.AddComponent<NightMovableChair>();
            Node("Old Chair Interaction", null, new Vector3(2f, 0f, 1.5f)).AddComponent<NightChairInteraction>();
        }

        static VisualEffect Effect(string name, Transform parent, Vector3 position, params string[] floats)
        {
            var asset = new VisualEffectAsset { name = name };
            foreach (var property in floats) asset.floats[property] = 1f;
            var effect = Node(name, parent, position).AddComponent<VisualEffect>();
            effect.visualEffectAsset = asset;
            return effect;
        }

        static Light Lamp(string name, Transform parent, Vector3 position, float intensity)
        {
            var light = Node(name, parent, position).AddComponent<Light>();
            light.intensity = intensity;
            return light;
        }

        static NightMonologueLine Line(string text, AudioClip audio) =>
            new NightMonologueLine { text = text, audio = audio, visibleSeconds = 1.5f };

        /// <summary>A story zone with its box as the component's Reset sets it, a stage light and a
        /// stage object.</summary>
        static NightStoryTriggerZone Zone(string name, Vector3 position, NightTriggerOrderMode mode, int step, NightShortcutAction action, params NightMonologueLine[] lines)
        {
            var go = Node(name, null, position);
            var zone = go.AddComponent<NightStoryTriggerZone>();
            var box = go.GetComponent<BoxCollider>();
            box.center = new Vector3(0f, 1f, 0f);
            box.size = new Vector3(2f, 2f, 2f);
            zone.orderMode = mode;
            zone.orderStep = step;
            zone.shortcutAction = action;
            zone.actionDelay = 0.5f;
            zone.lines = lines;
            zone.stageLights = new[] { Lamp(name + " Light", go.transform, new Vector3(0f, 3f, 0f), 2f) };
            zone.stageObjects = new[] { Item(name + " Prop", go.transform, new Vector3(0.8f, 0.25f, 0.8f), new Vector3(0.3f, 0.5f, 0.3f)) };
            return zone;
        }
    }
}
