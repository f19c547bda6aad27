using System;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using static Example.SceneKit;

namespace Example
{
    /// <summary>Scene_Desk as the engine's loader would make it: a camera looking down at a desk with
    /// a diary, a photo pile, a pen and a map, the main light and one light group per item.</summary>
    public static class DeskScene
    {
        public static void Build(bool plainCamera)
        {
            var cameraObject = Node("Main Camera", null, new Vector3(0f, 1.2f, -1f));
            cameraObject.tag = "MainCamera";
            cameraObject.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
            var camera = cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<DeskInteractionController>().deskCamera = camera;
            cameraObject.AddComponent<DeskGameUI>();
            cameraObject.AddComponent<DeskItemLighting>();
            if (plainCamera) cameraObject.AddComponent<DeskCameraParallax>();
            else
            {
                cameraObject.AddComponent<CinemachineBrain>();
                var rig = Node("CM vcam1", null, cameraObject.transform.position);
                rig.transform.rotation = cameraObject.transform.rotation;
                rig.AddComponent<CinemachineVirtualCamera>();
                rig.AddComponent<DeskCinemachineParallax>().outputCamera = camera;
            }

            var sun = Node("mine Light", null, new Vector3(0f, 3f, 0f)).AddComponent<Light>();
            sun.type = LightType.Directional;
            foreach (var group in new[] { "rijiben", "shouyinji", "xiangkuang", "gangbi", "ditu", "zhaopian" })
            {
                var lamp = Node("Spot Light", Node("Light " + group, null, new Vector3(0f, 1.6f, 0.2f)).transform, Vector3.zero).AddComponent<Light>();
                lamp.type = LightType.Spot;
                lamp.intensity = 2f;
            }

            Item("Desk", null, new Vector3(0f, 0.725f, 0.2f), new Vector3(1.6f, 0.05f, 0.8f));

            // The diary: five text pages over it; the last is the artwork clicked to go on.
            var book = Item("Book", null, new Vector3(-0.6f, 0.77f, 0.2f), new Vector3(0.2f, 0.04f, 0.15f));
            Interactable(book, "Light rijiben");
            var pageNode = Node("Pages", null, new Vector3(-0.6f, 0.92f, 0.2f));
            pageNode.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
            var text = Placeholder(4, 4, x => 1f);
            var planes = new Renderer[5];
            for (var i = 0; i < planes.Length; i++)
            {
                var last = i == planes.Length - 1;
                var page = Node("Page " + (i + 1), pageNode.transform, last ? new Vector3(0f, -0.13f, 0f) : new Vector3(0f, 0.1f - i * 0.05f, 0f));
                page.transform.localScale = last ? new Vector3(0.3f, 0.1f, 1f) : new Vector3(0.3f, 0.04f, 1f);
                page.AddComponent<MeshFilter>().sharedMesh = Quad();
                var material = Blank(page.name);
                // The artwork is opaque on its left half and clear on its right, and not readable, as
                // an imported texture is.
                material.SetTexture("_BaseMap", last ? Placeholder(64, 32, x => x < 32 ? 1f : 0f) : text);
                planes[i] = page.AddComponent<MeshRenderer>();
                planes[i].sharedMaterial = material;
            }
            var artwork = planes[4].gameObject.AddComponent<MeshCollider>();
            artwork.sharedMesh = Quad();
            var sequence = book.AddComponent<DeskBookSequence>();
            sequence.planes = planes;
            sequence.nextCollider = artwork;
            sequence.transitionVideo = new VideoClip("过场视频", 640, 360, 1.0, 30.0);

            // The photo pile: its own box takes the click; the photos spread when it opens.
            var pile = Node("Photos", null, new Vector3(0f, 0.765f, 0.25f));
            pile.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.03f, 0.15f);
            Interactable(pile, "Light zhaopian");
            var photos = new DeskInteractable[3];
            for (var i = 0; i < photos.Length; i++)
                photos[i] = Interactable(Item("Photo " + (i + 1), pile.transform, new Vector3(0.01f * i, 0.004f * i, 0f), new Vector3(0.15f, 0.004f, 0.1f)), null);
            var photoPile = pile.AddComponent<DeskPhotoPile>();
            photoPile.photos = photos;
            photoPile.dialogues = new[] { "那年夏天，我们在河边。", "灯笼是外婆扎的。", "这张照片背面写着日期。" };

            var pen = Item("Pen", null, new Vector3(0.35f, 0.765f, 0f), new Vector3(0.2f, 0.03f, 0.04f));
            Interactable(pen, "Light gangbi");
            pen.AddComponent<DeskPenRotation>();

            Interactable(Item("Map", null, new Vector3(0.7f, 0.755f, 0.4f), new Vector3(0.3f, 0.01f, 0.2f)), "Light ditu");
        }

        /// <summary>Where a point of an object (its local space) shows on screen through the main camera.</summary>
        public static Vector2 ScreenPoint(string objectName, Vector3 localPoint = default)
        {
            var target = UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.name == objectName);
            var camera = Camera.main;
            var view = Quaternion.Inverse(camera.transform.rotation) * (target.TransformPoint(localPoint) - camera.transform.position);
            var tan = (float)Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            var r = camera.pixelRect;
            return new Vector2(r.x + (view.x / view.z / (tan * camera.aspect) + 1f) * 0.5f * r.width, r.y + (view.y / view.z / tan + 1f) * 0.5f * r.height);
        }

        static DeskInteractable Interactable(GameObject item, string lightGroup)
        {
            var interactable = item.AddComponent<DeskInteractable>();
            interactable.lightGroupName = lightGroup;
            interactable.onOpened = new UnityEvent();
            interactable.onClosed = new UnityEvent();
            return interactable;
        }

        /// <summary>A white placeholder texture with the given alpha per column.</summary>
        static Texture2D Placeholder(int width, int height, Func<int, float> alpha)
        {
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, false, false) { name = "Placeholder" };
            texture.SetPixels(Enumerable.Range(0, width * height).Select(i => new Color(1f, 1f, 1f, alpha(i % width))).ToArray());
            texture.Apply(false, true);
            return texture;
        }
    }
}
