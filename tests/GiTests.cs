/*
 * Checks the GI layer's shared manager state, its typed options, the indirect textures and buffers
 * it pools per camera, and the text command mode that drives them. Each test but the last calls
 * Fresh first, which starts the host and resets the native side so pools and option values from an
 * earlier test do not carry over. Execute builds a context from a main camera, any extra cameras
 * and a colour buffer of the given size; the pooled names it leads to join the camera's name with
 * a fixed suffix, such as Main_DiffuseIndirect.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.TuanjieGI;
using Xunit;

namespace Tests
{
    public class GiTests
    {
        static void Fresh() { EngineHost.Start(); TuanjieGINative.Reset(); }
        static Camera Cam(string name) => new GameObject(name, typeof(Camera)).GetComponent<Camera>();
        static void Execute(Camera camera, int w, int h, params Camera[] more) =>
            ExecutionContextHDRP.Execute(new ExecutionContextHDRP { camera = camera, cameras = more, colorBuffer = new RenderTexture(w, h, 0) });

        [Fact]
        public void ManagerKeepsItsStateAndPoolsEachCamerasResults()
        {
            Fresh();
            // Manager.enabled stays false after the first object is made with enable true, and
            // turns true only once enable is set on the second object.
            var first = new TuanjieGIConfigObject { enable = true };
            var latest = new TuanjieGIConfigObject();
            Assert.True(first.enable);
            Assert.False(Manager.enabled);
            latest.enable = true;
            Assert.True(Manager.enabled);
            Manager.pipelineType = PipelineType.kSWRTGI_HDRP;
            Manager.debugTextureIndex = 2;
            Assert.Equal((PipelineType.kSWRTGI_HDRP, 2), (Manager.pipelineType, Manager.debugTextureIndex));

            var main = Cam("Main");
            // Running the same camera twice at two sizes still pools one texture pair and one
            // buffer, so each camera's results are reused rather than added per run.
            Execute(main, 64, 32);
            Execute(main, 128, 64);
            Assert.Equal(new[] { "Main_DiffuseIndirect", "Main_SpecularIndirect" }, Manager.pooledTextureNames);
            Assert.Equal(new[] { "Main_RayHits" }, Manager.pooledBufferNames);
            // Index 1 gives the specular texture, matching its place in pooledTextureNames.
            Assert.Same(ExecutionContextHDRP.GetSpecularIndirectTexture(main), Manager.GetTextureByIndex(1));
            Assert.Same(ExecutionContextHDRP.GetDiffuseIndirectTexture(main), Manager.GetTextureByName("Main_DiffuseIndirect"));
            Assert.Equal("Main_RayHits", Manager.GetBufferByIndex(0).name);
        }

        [Fact]
        public void OptionsAreReadAndWrittenByTheirType()
        {
            Fresh();
            var options = TuanjieGIOption.MarshalOptions();
            // Distinct keeps the order of first appearance, so the option list must contain BOOL
            // before INT before FLOAT.
            Assert.Equal(new[] { TuanjieGIOption.Type.BOOL, TuanjieGIOption.Type.INT, TuanjieGIOption.Type.FLOAT }, options.Select(o => o.type).Distinct());
            // Each value is built from the option's id, e.g. id 3 gets int 10 or float 3.5, so a
            // read from the wrong slot would not match.
            foreach (var o in options)
                if (o.type == TuanjieGIOption.Type.BOOL) TuanjieGIOption.SetBoolOption(o.id, false);
                else if (o.type == TuanjieGIOption.Type.INT) TuanjieGIOption.SetIntOption(o.id, 7 + o.id);
                else TuanjieGIOption.SetFloatOption(o.id, 0.5f + o.id);
            var visualize = TuanjieGIOption.MarshalVisualizeOptions();
            foreach (var v in visualize) TuanjieGIOption.SetVisualizeOption(v.id, true);

            Assert.All(visualize, v => Assert.True(TuanjieGIOption.GetVisualizeOption(v.id)));
            foreach (var o in options)
                if (o.type == TuanjieGIOption.Type.BOOL) Assert.False(TuanjieGIOption.GetBoolOption(o.id));
                else if (o.type == TuanjieGIOption.Type.INT) Assert.Equal(7 + o.id, TuanjieGIOption.GetIntOption(o.id));
                else Assert.Equal(0.5f + o.id, TuanjieGIOption.GetFloatOption(o.id));
        }

        [Fact]
        public void ExecuteMakesEachCamerasIndirectTexturesAtTheColourBuffersSize()
        {
            Fresh();
            Camera main = Cam("Main"), left = Cam("Left"), right = Cam("Right");
            Execute(main, 320, 180, left, right);
            foreach (var camera in new[] { main, left, right })
            {
                // Each of the three cameras gets its own pair at the buffer's 320 by 180, making
                // six pooled textures.
                RenderTexture diffuse = ExecutionContextHDRP.GetDiffuseIndirectTexture(camera), specular = ExecutionContextHDRP.GetSpecularIndirectTexture(camera);
                Assert.Equal((320, 180, 320, 180), (diffuse.width, diffuse.height, specular.width, specular.height));
                Assert.NotSame(diffuse, specular);
            }
            Assert.NotSame(ExecutionContextHDRP.GetDiffuseIndirectTexture(main), ExecutionContextHDRP.GetDiffuseIndirectTexture(left));
            Assert.Equal(6, Manager.pooledTextureNames.Length);
        }

        [Fact]
        public void LookupsOfWhatWasNeverMadeGiveNothing()
        {
            Fresh();
            // Fresh leaves Manager.enabled false.
            Assert.False(Manager.enabled);
            Execute(Cam("Main"), 8, 8);
            var other = Cam("Other");
            Assert.Null(ExecutionContextHDRP.GetDiffuseIndirectTexture(other));
            Assert.Null(ExecutionContextHDRP.GetSpecularIndirectTexture(other));
            Assert.Null(Manager.GetTextureByName("Other_DiffuseIndirect"));
            // With one camera pooled there are two textures and one buffer, so texture indices -1
            // and 2 and buffer index 1 all give null.
            Assert.Null(Manager.GetTextureByIndex(-1));
            Assert.Null(Manager.GetTextureByIndex(2));
            Assert.Null(Manager.GetBufferByIndex(1));
        }

        [Fact]
        public void GiModeRunsItsCommandsAndGoesOnAfterErrors()
        {
            // Lines are read one by one; comment and blank lines print nothing, and each bad line
            // prints an error while the run goes on.
            var output = new StringWriter();
            GiMode.Run(new StringReader("config on\n# note\n\nset RaysPerPixel 8\nset ShowRayHits true\nset RaysPerPixel x\nset Nope 1\n" +
                "pipeline kSWRTGI_HDRP\ndebug 1\nexecute Main 64 32\ntexture Main_SpecularIndirect\ntexture Nope\nfly\nstate\n"), output);
            // config, pipeline, debug and execute print nothing here; state prints the enabled
            // flag, pipeline, debug index, pooled names and each camera's sizes. Blank lines and
            // carriage returns are dropped before comparing.
            Assert.Equal(new[]
            {
                "RaysPerPixel = 8", "ShowRayHits = True", "error: x is no INT value", "error: no option Nope",
                "texture Main_SpecularIndirect 64x32", "error: no texture Nope", "error: unknown command or argument: fly",
                "enabled True", "pipelineType kSWRTGI_HDRP", "debugTextureIndex 1", "textures Main_DiffuseIndirect Main_SpecularIndirect",
                "buffers Main_RayHits", "camera Main diffuse 64x32 specular 64x32",
            }, output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l != ""));
            // The valid set of RaysPerPixel holds even though a later line for it failed to parse.
            Assert.Equal(8, TuanjieGIOption.GetIntOption(TuanjieGIOption.MarshalOptions().First(o => o.name == "RaysPerPixel").id));
        }
    }
}
