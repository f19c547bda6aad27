/*
 * Drives the desk scene with simulated mouse input and checks what the player sees: hover lift and
 * outline copies, opening and closing items with their camera and light changes, reset and input
 * lock, the camera turning toward the screen edge, the photo pile, the pen drag, and the book's
 * page reveal that leads through a video to the night scene. Every test starts the scene afresh
 * with ExampleScenes.Start, sets pointer and buttons through EngineHost, and advances time with
 * Step or Run before asserting. The Click and StepUntil helpers fix the frame order: one press
 * frame, one release frame, and a polling loop that fails the test if its condition never comes
 * true.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    public class DeskTests
    {
        /// <summary>Bottom left of the screen: no item there.</summary>
        static readonly Vector2 Beside = new Vector2(100f, 100f);

        /// <summary>
        /// The pointer is placed first so the press lands on that point; press and release fall on
        /// separate Steps, so code reading a button going down and a button coming up sees each on
        /// its own frame.
        /// </summary>
        static void Click(Vector2 at)
        {
            EngineHost.SetMousePosition(at);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
            EngineHost.SetMouseButton(0, false);
            EngineHost.Step();
        }

        /// <summary>
        /// Projects the named object to a screen point through DeskScene and clicks there.
        /// </summary>
        static void Click(string objectName) => Click(DeskScene.ScreenPoint(objectName));

        /// <summary>
        /// Checks done before each step and stops as soon as it holds; the cap is seconds times 60
        /// steps, so the default 20 s allows 1200; the final assert fails the test if the cap ran
        /// out first.
        /// </summary>
        static void StepUntil(Func<bool> done, float seconds = 20f)
        {
            for (var i = 0; i < seconds * 60f && !done(); i++) EngineHost.Step();
            Assert.True(done());
        }

        /// <summary>Opens the book and waits until its last page is shown; returns the pages' materials.</summary>
        static Material[] OpenBook()
        {
            Click("Book");
            // 3.5 s is the total after which BookPagesReveal... finds all five pages with _Reveal
            // at 1.
            EngineHost.Run(3.5f);
            // Pages are named Page 1 to Page 5, so index 4 is the last one, the artwork the tests
            // click.
            return Enumerable.Range(1, 5).Select(i => Find<Renderer>("Page " + i).sharedMaterial).ToArray();
        }

        [Fact]
        public void HoverLiftsTheItemAndFadesItsOutlineIn()
        {
            ExampleScenes.Start("Scene_Desk");
            var map = Find<DeskInteractable>("Map");
            var rest = map.transform.position.y;
            EngineHost.SetMousePosition(DeskScene.ScreenPoint("Map"));
            EngineHost.Run(1f);
            // Within a second the hovered item has risen by exactly hoverLift, compared to four
            // decimals.
            Assert.Equal(rest + map.hoverLift, map.transform.position.y, 4);
            // Outline copies are child renderers whose names start with __DeskOutline: one mask
            // pass and two edge passes, in that order.
            var copies = map.GetComponentsInChildren<MeshRenderer>().Where(r => r.name.StartsWith("__DeskOutline")).ToArray();
            Assert.Equal(new[] { "Desk/OutlineMask", "Desk/OutlineEdge", "Desk/OutlineEdge" }, copies.Select(r => r.sharedMaterial.shader.name));
            Assert.All(copies, r => Assert.True(r.enabled));
            // The third copy, the second edge pass, has outline alpha 0.95 after a second of
            // hover.
            Assert.Equal(0.95f, copies[2].sharedMaterial.GetColor("_OutlineColor").a, 3);

            // Moving off drops the item back to rest and disables the same copies; the array is
            // still valid, so they were not destroyed.
            EngineHost.SetMousePosition(Beside);
            EngineHost.Run(1f);
            Assert.Equal(rest, map.transform.position.y, 4);
            Assert.All(copies, r => Assert.False(r.enabled));
        }

        [Fact]
        public void ClickOpensTheItemAndAClickElsewhereBringsAllBack()
        {
            ExampleScenes.Start("Scene_Desk");
            var map = Find<DeskInteractable>("Map");
            var main = Find<Light>("mine Light");
            // The map's lamp sits under the object named Light ditu and may be inactive, hence the
            // includeInactive search.
            var lamp = Find<Transform>("Light ditu").GetComponentInChildren<Light>(true);
            var camera = Camera.main.transform;
            var rest = camera.position;
            int opened = 0, closed = 0;
            // The counters confirm each event fires once per open and once per close.
            map.onOpened.AddListener(() => opened++);
            map.onClosed.AddListener(() => closed++);

            Click("Map");
            EngineHost.Run(1f);
            Assert.Equal(1, opened);
            // Opening puts the camera exactly inspectDistance from FocusWorldPoint and aims at it;
            // a dot product above 0.9999 allows at most about 0.8 degrees off.
            Assert.Equal(map.inspectDistance, Vector3.Distance(camera.position, map.FocusWorldPoint), 3);
            Assert.True(Vector3.Dot(camera.forward, (map.FocusWorldPoint - camera.position).normalized) > 0.9999f);
            // While open, the main light is at 0 and the map lamp is enabled at 2.
            Assert.Equal((0f, 2f, true), (main.intensity, lamp.intensity, lamp.enabled));

            Click(Beside);
            EngineHost.Run(1f);
            Assert.Equal(1, closed);
            // Closing returns the camera to its rest position and the lights to 1, 0 and disabled.
            Assert.True(camera.position == rest);
            Assert.Equal((1f, 0f, false), (main.intensity, lamp.intensity, lamp.enabled));
        }

        [Fact]
        public void ResetInteractionClosesAtOnceAndInputOffStopsHoverAndClicks()
        {
            ExampleScenes.Start("Scene_Desk");
            var controller = Camera.main.GetComponent<DeskInteractionController>();
            var map = Find<DeskInteractable>("Map");
            var lamp = Find<Transform>("Light ditu").GetComponentInChildren<Light>(true);
            int opened = 0, closed = 0;
            map.onOpened.AddListener(() => opened++);
            map.onClosed.AddListener(() => closed++);
            var rest = map.transform.position.y;
            Click("Map");
            EngineHost.Run(1f);

            // ResetInteraction acts at once, with no Run between: onClosed has fired and the
            // lights are back in the same frame.
            controller.ResetInteraction();
            Assert.Equal(1, closed);
            Assert.Equal((1f, false), (Find<Light>("mine Light").intensity, lamp.enabled));

            // The pointer still rests on the map, so after a second the map is hovered and lifted
            // again.
            EngineHost.Run(1f);
            Assert.True(map.transform.position.y > rest + 0.01f);
            // With input off the lift returns to rest and a click no longer opens the map, so
            // opened stays at 1.
            controller.InputEnabled = false;
            Click("Map");
            EngineHost.Run(1f);
            Assert.Equal(1, opened);
            Assert.Equal(rest, map.transform.position.y, 4);
        }

        [Fact]
        public void CameraTurnsTowardTheScreenEdgeAndEasesBackWhileInspecting()
        {
            // Runs once with the default scene and once with plain passed as Start's second
            // argument.
            foreach (var plain in new[] { false, true })
            {
                ExampleScenes.Start("Scene_Desk", plain);
                var camera = Camera.main.transform;
                var rest = camera.rotation;
                // x 1919 at y 540 is the right edge at mid height of the 1920 by 1080 screen these
                // points use; after 3 s the camera has turned about 3 degrees to the right.
                EngineHost.SetMousePosition(new Vector2(1919f, 540f));
                EngineHost.Run(3f);
                Assert.Equal(3f, Quaternion.Angle(rest, camera.rotation), 1);
                Assert.True(camera.forward.x > 0.05f);
                // The top edge at mid width gives about 2 degrees, with the view tilted upward.
                EngineHost.SetMousePosition(new Vector2(960f, 1079f));
                EngineHost.Run(3f);
                Assert.Equal(2f, Quaternion.Angle(rest, camera.rotation), 1);
                Assert.True(camera.forward.y > (rest * Vector3.forward).y + 0.03f);

                // While the map is inspected the pointer at the edge turns nothing: the plain camera
                // rests, the rig looks straight at the map.
                var map = Find<DeskInteractable>("Map");
                Click("Map");
                EngineHost.SetMousePosition(new Vector2(1919f, 540f));
                EngineHost.Run(3f);
                if (plain) Assert.Equal(0f, Quaternion.Angle(rest, camera.rotation), 1);
                else Assert.True(Vector3.Dot(camera.forward, (map.FocusWorldPoint - camera.position).normalized) > 0.9999f);
            }
        }

        [Fact]
        public void OpenedPhotoPileSpreadsAndShowsTheClickedPhotosText()
        {
            ExampleScenes.Start("Scene_Desk");
            var pile = Find<DeskPhotoPile>("Photos");
            var panel = Find<Transform>("照片对白").gameObject;
            EngineHost.SetMousePosition(DeskScene.ScreenPoint("Photos"));
            EngineHost.Run(0.5f);
            Click("Photos");
            EngineHost.Run(1.5f);
            // Once spread, neighbouring photos sit spreadSpacing.x apart on x, each raised
            // spreadLift.y above the pile.
            Assert.Equal(pile.spreadSpacing.x, pile.photos[2].transform.position.x - pile.photos[1].transform.position.x, 3);

            var photo = pile.photos[2].transform;
            var spread = photo.position.y;
            Assert.Equal(pile.transform.position.y + pile.spreadLift.y, spread, 3);
            EngineHost.SetMousePosition(DeskScene.ScreenPoint("Photo 3"));
            // A photo's own hoverLift adds on top of its spread height.
            EngineHost.Run(1f);
            Assert.Equal(spread + pile.photos[2].hoverLift, photo.position.y, 4);
            // The click shows the panel at once, with no Run, and its text is dialogues[2], the
            // entry with the same index as Photo 3.
            Click("Photo 3");
            Assert.True(panel.activeSelf);
            Assert.Equal(pile.dialogues[2], Find<Text>("照片文字").text);

            // One click elsewhere both hides the panel and closes the pile.
            Click(Beside);
            Assert.False(panel.activeSelf);
            Assert.False(pile.IsOpen);
        }

        [Fact]
        public void PenTurnsWhileDraggedAndGoesBackWhenLeft()
        {
            ExampleScenes.Start("Scene_Desk");
            var pen = Find<DeskInteractable>("Pen").transform;
            var rest = pen.rotation;
            var hint = Find<Transform>("钢笔旋转提示").gameObject;
            var at = DeskScene.ScreenPoint("Pen");
            EngineHost.SetMousePosition(at);
            // The hint shows on the first frame the button is held over the pen.
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
            Assert.True(hint.activeSelf);
            // Dragging 100 px to the right for a second turns the pen by 35 degrees.
            EngineHost.SetMousePosition(at + new Vector2(100f, 0f));
            EngineHost.Run(1f);
            Assert.Equal(35f, Quaternion.Angle(rest, pen.rotation), 1);

            // After release and a click elsewhere, the hint is hidden and within a second the pen
            // is back at rest.
            EngineHost.SetMouseButton(0, false);
            Click(Beside);
            EngineHost.Run(1f);
            Assert.False(hint.activeSelf);
            Assert.Equal(0f, Quaternion.Angle(rest, pen.rotation), 1);
        }

        [Fact]
        public void PhotosWaitForTheSpreadAndThePenDragEndsOnRelease()
        {
            ExampleScenes.Start("Scene_Desk");
            var pile = Find<DeskPhotoPile>("Photos");
            // A click elsewhere straight after opening does not close the pile: it stays open and
            // not ready for photo selection until the 1.5 s spread is done.
            Click("Photos");
            Click(Beside);
            Assert.True(pile.IsOpen);
            Assert.False(pile.IsReadyForPhotoSelection);
            EngineHost.Run(1.5f);
            // Once spread, the same click closes it.
            Click(Beside);
            Assert.False(pile.IsOpen);

            EngineHost.Run(1f);
            var pen = Find<DeskInteractable>("Pen").transform;
            var rest = pen.rotation;
            // A full click, press and release, still shows the hint, but moving afterwards with
            // the button up leaves the rotation unchanged, so the drag ended on release.
            Click("Pen");
            Assert.True(Find<Transform>("钢笔旋转提示").gameObject.activeSelf);
            EngineHost.SetMousePosition(DeskScene.ScreenPoint("Pen") + new Vector2(200f, 50f));
            EngineHost.Run(1f);
            Assert.Equal(0f, Quaternion.Angle(rest, pen.rotation), 1);
        }

        [Fact]
        public void BookPagesRevealAndAClickOnTheArtworkLeadsToTheNight()
        {
            ExampleScenes.Start("Scene_Desk");
            Click("Book");
            // One second in, the pages reveal in order: page 1 done, page 2 partway, page 3 not
            // started.
            EngineHost.Run(1f);
            var pages = Enumerable.Range(1, 5).Select(i => Find<Renderer>("Page " + i).sharedMaterial).ToArray();
            Assert.Equal("Desk/BookDissolve", pages[0].shader.name);
            Assert.Equal(1f, pages[0].GetFloat("_Reveal"));
            Assert.InRange(pages[1].GetFloat("_Reveal"), 0.1f, 0.9f);
            Assert.Equal(0f, pages[2].GetFloat("_Reveal"));
            EngineHost.Run(2.5f);
            Assert.All(pages, m => Assert.Equal(1f, m.GetFloat("_Reveal")));

            // An offset of -0.25 on x from Page 5 hits an opaque part of the artwork; +0.25 in the
            // next test hits a clear part.
            var opaque = DeskScene.ScreenPoint("Page 5", new Vector3(-0.25f, 0f, 0f));
            EngineHost.SetMousePosition(opaque);
            EngineHost.Run(0.5f);
            Assert.Equal(1f, pages[4].GetFloat("_Hover"));
            Click(opaque);
            EngineHost.Run(0.5f);
            // The click starts hiding page 1 again while page 5 stays fully shown.
            Assert.True(pages[0].GetFloat("_Reveal") < 1f && pages[4].GetFloat("_Reveal") == 1f);

            // By the time the video image is enabled the player is playing and there is no main
            // camera.
            StepUntil(() => Find<RawImage>("视频").enabled);
            Assert.True(UnityEngine.Object.FindObjectOfType<VideoPlayer>().isPlaying);
            Assert.Null(Camera.main);
            // The clip lasts 1 s; the night scene comes right after it.
            StepUntil(() => SceneManager.GetActiveScene().name == "Scene_Night", 1.1f);
            var black = Find<Image>("夜晚黑场");
            // The global volume with a shared profile; reading profile gives its own instance, so
            // later checks compare that instance with the shared one.
            var volume = UnityEngine.Object.FindObjectsOfType<Volume>(true).First(v => v.isGlobal && v.sharedProfile != null);
            volume.profile.TryGet(out Vignette vignette);
            // On arrival the black image is fully opaque and the vignette at 1; half a second
            // later both have eased off.
            Assert.Equal((true, 1f, 1f), (black.enabled, black.color.a, vignette.intensity.value));
            EngineHost.Run(0.5f);
            Assert.True(black.color.a < 0.01f && vignette.intensity.value < 1f);
            StepUntil(() => !DeskSceneTransition.IsTransitioning);
            // When the transition ends, the instance's vignette equals the shared profile's value,
            // or 0 when the shared profile has no Vignette.
            Assert.Equal(volume.sharedProfile.TryGet(out Vignette shared) ? shared.intensity.value : 0f, vignette.intensity.value);
        }

        [Fact]
        public void ClearPartOfTheArtworkGoesBackAndNoClipCutsToBlack()
        {
            ExampleScenes.Start("Scene_Desk");
            var book = Find<DeskBookSequence>("Book");
            int closed = 0;
            // Counts closes of the interactable held in the sequence's book field.
            book.book.onClosed.AddListener(() => closed++);
            var pages = OpenBook();
            // A click on a clear part closes the book at once and hides page 5.
            Click(DeskScene.ScreenPoint("Page 5", new Vector3(0.25f, 0f, 0f)));
            Assert.Equal(1, closed);
            Assert.Equal(0f, pages[4].GetFloat("_Reveal"));

            EngineHost.Run(1f);
            // With no transition video the sequence falls back to a black cut and logs a warning.
            book.transitionVideo = null;
            OpenBook();
            var log = Log(() =>
            {
                Click(DeskScene.ScreenPoint("Page 5", new Vector3(-0.25f, 0f, 0f)));
                // Waiting until the transition starts keeps the warning inside the captured log.
                StepUntil(() => DeskSceneTransition.IsTransitioning);
            });
            Assert.Contains("warning: 书桌交互：过场视频未能播放，改为黑场切换。", log);
            Assert.True(Find<Image>("夜晚黑场").enabled);
            StepUntil(() => SceneManager.GetActiveScene().name == "Scene_Night");
        }

        [Fact]
        public void MissingOutlineShaderWarnsOnce()
        {
            // Moves the Shaders folder beside the test binaries away so the outline shader cannot
            // be found; finally moves it back for later tests.
            var shaders = Path.Combine(AppContext.BaseDirectory, "Shaders");
            Directory.Move(shaders, shaders + ".off");
            try
            {
                ExampleScenes.Start("Scene_Desk");
                var map = Find<DeskInteractable>("Map");
                var rest = map.transform.position.y;
                var at = DeskScene.ScreenPoint("Map");
                var log = Log(() =>
                {
                    // Three hover cycles: half a second off the map, then a second on it.
                    for (var i = 0; i < 3; i++)
                    {
                        EngineHost.SetMousePosition(Beside);
                        EngineHost.Run(0.5f);
                        EngineHost.SetMousePosition(at);
                        EngineHost.Run(1f);
                    }
                });
                // Only one log line carries the missing-shader warning, and hover still lifts the
                // map.
                Assert.Single(log.Split('\n'), line => line.Contains("描边 Shader 未找到"));
                Assert.Equal(rest + map.hoverLift, map.transform.position.y, 4);
            }
            finally { Directory.Move(shaders + ".off", shaders); }
        }
    }
}
