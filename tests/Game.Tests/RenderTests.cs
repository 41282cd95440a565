/*
 * Exercises the game's rendering and art components by building small scenes and assets in code,
 * filling private fields with Inspector.Set, running engine time through EngineLoop or Frames, and
 * reading the results back from meshes, textures, materials, renderers and shader globals. The
 * jobs section checks whole behaviours end to end. The rules section pins down the arithmetic
 * behind them with worked values. RenderScene supplies the shared fixtures: quads, mesh objects,
 * splines, retarget rigs and the fog level. Many tests keep objects inactive while their fields
 * are set, so that setup run on activation sees the configured values.
 */
using System.Collections.Generic;
using System.Linq;
using Inferno;
using InfernoVariation;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Rendering and art tools: the data they compute, read back from meshes, textures, materials
    /// and shader globals.
    /// </summary>
    public class RenderTests : GameTest
    {
        // ---------------------------------------------------------------- jobs

        [Fact]
        public void InfernoPipelineSetsItsGlobalsBufferAndEdgeTexture()
        {
            // The bit tables are asserted straight after the runtime-initialize methods run and
            // before any pipeline component exists, so this initialization alone must publish
            // them.
            EngineLoop.RunRuntimeInitializeMethods(typeof(InfernoPipeline).Assembly);
            // Nine entries, the powers of two from 2^0 to 2^8.
            Assert.Equal(new[] { 1f, 2, 4, 8, 16, 32, 64, 128, 256 }, Shader.GetGlobalFloatArray("_bitValues"));
            // Only index 7 of the second array is checked; in the first array that index holds
            // 128.
            Assert.Equal(0.5f, Shader.GetGlobalFloatArray("_bitValuesFloat")[7]);

            GameObject cameraObject = new GameObject("Main Camera");
            // The camera stays inactive until the shaders, paper settings and warp texture are in
            // place, so the pipeline's enable-time setup runs once, with every field already
            // filled.
            cameraObject.SetActive(false);
            Camera camera = cameraObject.AddComponent<Camera>();
            InfernoPipeline pipeline = cameraObject.AddComponent<InfernoPipeline>();
            Texture warp = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            PaperSettings paper = new PaperSettings();
            // Fields are addressed by string name, so these strings must match the field names in
            // PaperSettings and InfernoPipeline exactly.
            Inspector.Set(paper, "_paperImpact", 0.25f);
            Inspector.Set(pipeline, "_shader", Shader.Find("Inferno/Replacement"));
            Inspector.Set(pipeline, "_pipelineShader", Shader.Find("Inferno/Pipeline"));
            Inspector.Set(pipeline, "_paperSetting", paper);
            Inspector.Set(pipeline, "_warpTex", warp);
            cameraObject.SetActive(true);

            // Assert.Same requires the global to be the very texture object assigned, and the
            // paper impact set on the settings asset must reach the global float unchanged.
            Assert.Same(warp, Shader.GetGlobalTexture("_WarpMap"));
            Assert.Equal(0.25f, Shader.GetGlobalFloat("_PaperImpact"));
            // Exactly one buffer is expected at AfterLighting; a second enable adding another
            // buffer would fail Assert.Single.
            CommandBuffer buffer = Assert.Single(camera.GetCommandBuffers(CameraEvent.AfterLighting));
            // The order is fixed: allocate a temporary target, then blit into it and blit back.
            Assert.Equal(new[] { "GetTemporaryRT", "Blit", "Blit" }, buffer.commands.Select(c => c.name));
            // The temporary target is keyed by the _Lighting property id, the first argument of
            // the first command.
            Assert.Equal(Shader.PropertyToID("_Lighting"), buffer.commands[0].args[0]);
            Assert.Equal(0, buffer.commands[2].args[3]);   // written back through pass 0

            // The engine sends OnPreRender when the camera renders: the edge texture goes global.
            EngineLoop.SendMessage(cameraObject, "OnPreRender");
            // After OnPreRender, the edge texture must be a single-channel R8 render texture as
            // wide as the camera's pixel width.
            RenderTexture edge = Assert.IsType<RenderTexture>(Shader.GetGlobalTexture("_CameraEdgeTexture"));
            Assert.Equal(RenderTextureFormat.R8, edge.format);
            Assert.Equal(camera.pixelWidth, edge.width);

            // The Inferno time runs only while the timeline plays.
            LevelScene level = LevelScene.Start(new LevelScene.Options().NoEnemies());
            // Three frames with the timeline stopped must leave _InfernoTime at 0, so frame time
            // alone does not advance it.
            Frames(3);
            Assert.Equal(0f, Shader.GetGlobalFloat("_InfernoTime"));
            level.Timeline.PlayTimeline();
            // Three frames of 0.1 s while playing give 3 × 0.1 = 0.3. The comparison uses four
            // decimals to absorb float summation.
            Frames(3, 0.1f);
            Assert.Equal(0.3f, Shader.GetGlobalFloat("_InfernoTime"), 4);
        }

        [Fact]
        public void FogOfWarFollowsWhatThePlayerSees()
        {
            // A wall column at x = 3 splits the level: from (1,2) the player sees x = 0..2 only.
            LevelScene level = RenderScene.FogLevel();
            PlayerActor player = level.Player;

            // Loading the fog level alone must switch fog of war on: the static flag, the shader
            // keyword, and both fog textures as globals.
            Assert.True(FogOfWar.Active);
            Assert.True(Shader.IsKeywordEnabled(Keywords.FogOfWar));
            // The settings' fog texture is bound as the same object; _FogOfWarTex is a separate
            // single-channel render texture.
            Assert.Same(level.Fog.settings.textureFog, Shader.GetGlobalTexture("_FOWfogTex"));
            RenderTexture fogTexture = Assert.IsType<RenderTexture>(Shader.GetGlobalTexture("_FogOfWarTex"));
            Assert.Equal(RenderTextureFormat.R8, fogTexture.format);
            FogOfWarMesh mesh = Object.FindObjectOfType<FogOfWarMesh>();
            // Cell arguments are x then z, as in SetCellActive. Here (2,3) is on the seen side,
            // (3,3) is in the wall column and (4,3) lies beyond it.
            Assert.True(mesh.state.GetCellActive(2, 3));
            Assert.True(mesh.state.GetCellActive(3, 3));    // the wall next to a seen hex shows
            Assert.False(mesh.state.GetCellActive(4, 3));
            Assert.True(mesh.mesh.vertexCount > 0);
            // The first vertex equals HexHelper's position for hex (0,0), so the mesh is built in
            // the same space as hex positions.
            Assert.Equal(HexHelper.GetPositionFromCoords(0, 0), mesh.mesh.vertices[0]);

            // A move to the far side ends as PlayerActor.LocationChanged does: sight, then the event.
            // The mesh is rebuilt and the transition runs 0 -> 1 over its time (0.5 s).
            player.SetLocation(new HexCoordinates(6, 2));
            // The event is raised by hand after sight is recomputed, so the rebuild checked below
            // reads the new visibility.
            level.Grid.UpdateNearbyVisibleHexes(player.GetLocation(), false);
            player.locationChangedEvent.Invoke();

            // From (6,2) the two sides swap: the near cell goes dark and the far one shows.
            Assert.False(mesh.state.GetCellActive(2, 3));
            Assert.True(mesh.state.GetCellActive(4, 3));
            FogOfWarMeshTransition transition = Object.FindObjectOfType<FogOfWarMeshTransition>();
            Material transitionMaterial = transition.Renderer.sharedMaterial;
            // The transition material starts at 0 in the same frame as the move.
            Assert.Equal(0f, transitionMaterial.GetFloat("_Transition"));
            // 15 frames of 0.02 s is 0.3 s of the 0.5 s transition, about 0.6. The 0.5 to 0.7
            // range allows for the frame on which it started.
            Frames(15, 0.02f);
            Assert.InRange(transitionMaterial.GetFloat("_Transition"), 0.5f, 0.7f);
            // Another 0.3 s brings the total to 0.6 s, past 0.5 s, so the transition object must
            // have switched itself off.
            Frames(15, 0.02f);
            Assert.False(transition.gameObject.activeSelf);

            // The fog follows its transform in whole units; the ortho size follows the zoom.
            level.Fog.transform.position = new Vector3(3.7f, 0f, -0.3f);
            Frames(1);
            // The expected size is the lerp from _cameraSizeMin to _cameraSizeMax by the camera's
            // current zoom value, so any zoom level produces a matching vector.
            float size = Mathf.Lerp(level.Fog._cameraSizeMin, level.Fog._cameraSizeMax, level.CameraHandler.GetZoomValue());
            // _FogOfWarPos packs x, z, the reciprocal of the size and the size itself into one
            // vector.
            Assert.Equal(new Vector4(3f, -1f, 1f / size, size), Shader.GetGlobalVector("_FogOfWarPos"));
            // Widening the player's Vector3 to a Vector4 sets w to 0, so the global must carry w =
            // 0 as well.
            Assert.Equal((Vector4)player.transform.position, Shader.GetGlobalVector("_PlayerPosition"));
        }

        [Fact]
        public void AlwaysFogOfWarPutsItsMaterialOnEveryRenderer()
        {
            GameObject prop = new GameObject("Prop");
            // The prop stays inactive until both renderers are built; one frame then runs before
            // the materials are checked.
            prop.SetActive(false);
            Material fogMaterial = new Material(Shader.Find("Inferno/Fog"));
            Inspector.Set(prop.AddComponent<AlwaysFogOfWar>(), "_material", fogMaterial);
            MeshRenderer one = RenderScene.MeshObject("One", RenderScene.Quad("q"), prop.transform).GetComponent<MeshRenderer>();
            one.sharedMaterial = new Material(Shader.Find("Standard"));
            // Two is parented to One, making it a grandchild of the prop, so the swap must reach
            // nested renderers.
            MeshRenderer two = RenderScene.MeshObject("Two", RenderScene.Quad("q"), one.transform).GetComponent<MeshRenderer>();
            two.sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
            prop.SetActive(true);

            Frames(1);

            Assert.Same(fogMaterial, one.sharedMaterial);
            // Every material slot is replaced, not just the first: the two-slot renderer ends with
            // the fog material twice.
            Assert.Equal(new[] { fogMaterial, fogMaterial }, two.sharedMaterials);
        }

        [Fact]
        public void GradientTextureFillsItsCellsFromTheirGradients()
        {
            GradientTexture generator = ScriptableObject.CreateInstance<GradientTexture>();
            // The arguments read as columns, rows, texture width and texture height, matching the
            // grid theory further down. Here that means two cells, each 2 pixels wide and 4 tall,
            // in a 4 × 4 texture.
            generator.m_gradientGrid = new GradientTexture.GradientGrid(2, 1, 4, 4);
            // The arrays are indexed row then column. cells refers to row 0's array itself, so
            // writes through cells[i] change the grid.
            GradientTexture.BlendedGradient[] cells = generator.m_gradientGrid.gradients[0].gradients;
            cells[0].color = Color.red;
            // The pixel is Lerp(cell colour, gradient sample, factor), so a factor of 0 yields the
            // flat colour alone.
            cells[0].factor = 0f;
            cells[1].gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });

            Texture2D texture = generator.Texture;

            Assert.Equal(TextureFormat.RGBA32, texture.format);
            Assert.Equal(TextureWrapMode.Clamp, texture.wrapMode);
            // Pixel (1,3) is in column 0, whose factor is 0, so it comes out pure red.
            Assert.Equal(Color.red, texture.GetPixel(1, 3));
            // Pixel (3,2) is in column 1 at local height 2 of 4, so t = 0.5, halfway from black to
            // white.
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), texture.GetPixel(3, 2));
        }

        [Fact]
        public void ColourSwatchTextureWritesRowZeroAtTheTop()
        {
            ColourSwatchTexture generator = ScriptableObject.CreateInstance<ColourSwatchTexture>();
            // The four colours form two rows of two, in list order: red, green, then blue, white.
            generator.m_swatchGrid.colors = new[] { Color.red, Color.green, Color.blue, Color.white };

            Texture2D texture = generator.Texture;

            // Point filtering keeps each swatch a solid block rather than blending into its
            // neighbours.
            Assert.Equal(FilterMode.Point, texture.filterMode);
            // GetPixels returns rows bottom-up. Blue and white coming first therefore means swatch
            // row 1 is at the bottom and row 0 at the top.
            Assert.Equal(new[] { Color.blue, Color.white, Color.red, Color.green }, texture.GetPixels());
        }

#pragma warning disable CS0618 // the legacy strip texture is marked obsolete
        [Fact]
        public void GradientStripTextureRunsEachStripFromColour2ToColour1()
        {
            GradientStripTexture generator = ScriptableObject.CreateInstance<GradientStripTexture>();

            // No strip fields are set, so the expected colours come from the generator's defaults.
            Texture2D texture = generator.Texture;

            Assert.Equal(16, texture.width);
            // Row 0 is the bottom, showing the first strip's colour2; the top row, 15, shows each
            // strip's colour1.
            Assert.Equal(new Color(0.5f, 0f, 0f, 1f), texture.GetPixel(0, 0));
            Assert.Equal(Color.green, texture.GetPixel(7, 15));
            Assert.Equal(Color.blue, texture.GetPixel(15, 15));
        }
#pragma warning restore CS0618

        [Fact]
        public void MeshGradientBakesWorldHeightIntoColoursAndUv4()
        {
            GameObject wall = RenderScene.MeshObject("Wall", RenderScene.Quad("Wall", 2f));
            wall.SetActive(false);
            // The wall is moved to y = -1 before activation, so the bake that runs on enable sees
            // that world position.
            wall.transform.position = new Vector3(0f, -1f, 0f);
            MeshGradient gradient = wall.AddComponent<MeshGradient>();
            gradient._type = new MeshGradientType { x = true, z = true };
            wall.SetActive(true);

            Color[] colors = wall.GetComponent<MeshFilter>().sharedMesh.colors;
            // With x and z selected, the expected values put the gradient in red and blue, 0 on
            // the first two vertices and 1 on the last two, while green stays 1.
            Assert.Equal(new[] { 0f, 0f, 1f, 1f }, colors.Select(c => c.r));
            Assert.Equal(new[] { 1f, 1f, 1f, 1f }, colors.Select(c => c.g));
            Assert.Equal(colors.Select(c => c.r), colors.Select(c => c.b));

            // Choosing UV4 with y selected and VertexStreams moves the output into the renderer's
            // additionalVertexStreams mesh. Set() rebakes without re-enabling the object.
            gradient._type = new MeshGradientType { type = MeshGradientType.GradientType.UV4, y = true };
            gradient._meshOption = MeshGradient.MeshOption.VertexStreams;
            // p1 at the wall's height of -1 and p0 at 0 set the range that world height is mapped
            // across for the uv4.y values.
            gradient.p1 = new Vector3(0f, -1f, 0f);
            gradient.p0 = new Vector3(0f, 0f, 0f);
            gradient.Set();

            Mesh streams = wall.GetComponent<MeshRenderer>().additionalVertexStreams;
            Assert.Equal(new[] { 0f, 0f, 1f, 1f }, streams.uv4.Select(uv => uv.y));
        }

        [Fact]
        public void MaskAndOutlineGroupsAreEncodedIntoUv3()
        {
            GameObject door = RenderScene.MeshObject("Door", RenderScene.Quad("Door"));
            // The encoded uv3.x is the mask's integer value over 255: 5/255 here, and 128/255 for
            // Bit8 in the ProBuilder test.
            door.AddComponent<MeshEncodeeMask>().m_mask = InfernoBitMask.Bit1 | InfernoBitMask.Bit3;
            OutlineGroup doorGroup = door.AddComponent<OutlineGroup>();
            GameObject frame = RenderScene.MeshObject("Frame", RenderScene.Quad("Frame"));
            OutlineGroup frameGroup = frame.AddComponent<OutlineGroup>();
            // Each group lists the other in its blue group, so after encoding they must share one
            // offset value.
            doorGroup.m_blueGroup = new[] { frameGroup };
            frameGroup.m_blueGroup = new[] { doorGroup };

            // A single scene pass writes both the mask into uv3.x and the group offset into uv3.y
            // of the meshes in the scene.
            MaskUVEncoder.CheckSceneForUV2();

            Vector2[] doorUvs = door.GetComponent<MeshFilter>().sharedMesh.uv3;
            Assert.All(doorUvs, uv => Assert.Equal(5f / 255f, uv.x, 6));
            Assert.Equal(doorGroup.GroupOffsetValue, frameGroup.GroupOffsetValue);
            Assert.All(doorUvs, uv => Assert.Equal(doorGroup.GroupOffsetValue, uv.y));
            Assert.All(frame.GetComponent<MeshFilter>().sharedMesh.uv3, uv => Assert.Equal(doorGroup.GroupOffsetValue, uv.y));
        }

        [Fact]
        public void ModelVariationsSwapMeshesAndVertexGroupsWriteTheirValues()
        {
            GameObject model = new GameObject("Model");
            Mesh body = RenderScene.Quad("Body"), trim = RenderScene.Quad("Trim");
            MeshFilter bodyFilter = RenderScene.MeshObject("Body", body, model.transform).GetComponent<MeshFilter>();
            MeshFilter trimFilter = RenderScene.MeshObject("Trim", trim, model.transform).GetComponent<MeshFilter>();
            ModelVariationReference reference = model.AddComponent<ModelVariationReference>();
            ModelVariationContainer container = ScriptableObject.CreateInstance<ModelVariationContainer>();
            // The container is initialised from the reference, whose Filters order (Body, then
            // Trim) is what the variation's meshes and the vertex groups index into.
            container.Init(reference);
            reference.m_container = container;
            Mesh rusty = RenderScene.Quad("Rusty Body");
            // A one-mesh variation replaces filter 0 (Body) only; Trim must keep its own mesh.
            reference.m_variation = new ModelVariation { Meshes = new[] { rusty } };

            ModelVariationManager.SetAllVariations();
            Assert.Same(rusty, bodyFilter.sharedMesh);
            Assert.Same(trim, trimFilter.sharedMesh);

            // Clearing must restore the original mesh object, not a copy of it.
            ModelVariationManager.ClearAllVariations();
            Assert.Same(body, bodyFilter.sharedMesh);

            // This snapshot is taken after clearing, so index 0 is body and index 1 is trim.
            Mesh[] meshes = reference.Filters.Select(f => f.sharedMesh).ToArray();
            // The arguments read as filter indices, per-filter vertex index lists, then values:
            // filter 1 (trim), vertices 0 and 3, values 0.25 and 0.75.
            VertexGroupColor colorGroup = new VertexGroupColor(new[] { 1 }, new[] { new[] { 0, 3 } }, new[] { 0.25f, 0.75f });
            colorGroup.mask = InfernoBitMask.Bit2;
            colorGroup.Set(meshes);
            // Listed vertex 3 takes red 0.25 and green 0.75, with blue and alpha at 1; vertex 1 is
            // not listed and stays white.
            Assert.Equal(new Color(0.25f, 0.75f, 1f, 1f), trim.colors[3]);
            Assert.Equal(Color.white, trim.colors[1]);
            // The group's mask is also written to uv3.x of a listed vertex, as its value over 255.
            Assert.Equal(2f / 255f, trim.uv3[0].x, 6);

            // This UV group targets filter 0 (body), vertex 2, with the value pair (0.5, 0.125).
            new VertexGroupUV(new[] { 0 }, new[] { new[] { 2 } }, new[] { 0.5f, 0.125f }).Set(meshes);
            Assert.False(body.isReadable);   // uploaded and released, as the game asks
        }

        [Fact]
        public void PrefabMeshVariationOffsetsBlueByEdgeAndGroupValues()
        {
            GameObject crate = RenderScene.MeshObject("Crate", RenderScene.Quad("Crate"));
            crate.SetActive(false);
            PrefabMeshVariation variation = crate.AddComponent<PrefabMeshVariation>();
            Inspector.Set(variation, "_individualiseEdges", true);
            GameObject groupObject = new GameObject("Group");
            groupObject.SetActive(false);
            EdgeGroup group = groupObject.AddComponent<EdgeGroup>();
            Inspector.Set(group, "_meshes", new List<GameObject> { crate });
            // The group is activated before the crate, so the crate's generated colours can
            // include the group's value.
            groupObject.SetActive(true);
            crate.SetActive(true);

            Mesh generated = crate.GetComponent<MeshFilter>().sharedMesh;
            // A differently named mesh shows the filter now holds a generated mesh instead of the
            // shared quad.
            Assert.NotEqual("Crate", generated.name);
            // White (1) + this object's edge value (2 and up) + the group's value.
            float blue = generated.colors[0].b;
            // For example, a group value of 105 and a blue of 108 give edge = 108 − 1 − 105 = 2, a
            // whole number at least 2.
            float edge = blue - 1f - group.Value;
            Assert.True(edge >= 2f && edge == Mathf.Round(edge), "edge value " + edge);
            // Every vertex carries the same blue, so the whole object reads as one edge.
            Assert.All(generated.colors, c => Assert.Equal(blue, c.b));
            // Group values stay in 100..119 and edge values in 1..49, however many are handed out.
            Assert.InRange(group.Value, 100, 119);
            // 60 draws exceed the 49 values in 1..49, so at least one draw comes after that range
            // has been used up.
            for (int i = 0; i < 60; i++)
                Assert.InRange(EdgeGroup.NextEdgeValue, 1, 49);
        }

        [Fact]
        public void ScreenSpaceLineBuildsItsQuadAlongThePoint()
        {
            GameObject lineObject = new GameObject("Line");
            ScreenSpaceLine line = lineObject.AddComponent<ScreenSpaceLine>();
            // The point (3,0,4) has length 5, which keeps the expected tangent easy to work out.
            line.m_point = new Vector3(3f, 0f, 4f);

            Frames(1);

            Mesh mesh = lineObject.GetComponent<MeshFilter>().sharedMesh;
            // Each end appears twice, and the two copies differ only in tangent w (+1 and −1).
            Assert.Equal(new[] { Vector3.zero, Vector3.zero, line.m_point, line.m_point }, mesh.vertices);
            // Triangles (0,1,2) and (1,3,2) span the quad between the origin pair and the point
            // pair.
            Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, mesh.triangles);
            Assert.Equal(new[] { 1f, -1f, 1f, -1f }, mesh.tangents.Select(t => t.w));
            // Tangent xyz is the unit direction of the line: (3,0,4) / 5 = (0.6, 0, 0.8).
            Assert.Equal(new Vector3(0.6f, 0f, 0.8f), (Vector3)mesh.tangents[0]);
            // The bounds size (4,0,5) is one unit larger on x and z than the segment's (3,0,4)
            // extent.
            Assert.Equal(new Vector3(4f, 0f, 5f), mesh.bounds.size);
            Assert.Equal("Screen Space/ScreenSpaceLine", lineObject.GetComponent<MeshRenderer>().sharedMaterial.shader.name);
        }

        [Fact]
        public void ChalkOutlineMakesADistanceFieldDecalUnderTheBody()
        {
            GameObject body = RenderScene.MeshObject("Body", RenderScene.Quad("Body"));
            body.transform.position = new Vector3(2f, 0f, 3f);

            ChalkOutline outline = ChalkOutline.Create(body);
            Frames(1);

            // Creating the outline must leave the body where it was.
            Assert.Equal(new Vector3(2f, 0f, 3f), body.transform.position);
            // The decal sits at the body's position plus (0.5, 0.5, 0), with a uniform scale of
            // 2.25.
            Assert.Equal(new Vector3(2.5f, 0.5f, 3f), outline.transform.position);
            Assert.Equal(Vector3.one * 2.25f, outline.transform.localScale);
            Assert.Equal(TextureFormat.Alpha8, outline._texture.format);
            Assert.Equal(256, outline._texture.width);
            Material material = outline.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("Unlit/Chalk Outline", material.shader.name);
            // The 256-pixel Alpha8 texture is bound as the material's main texture as the same
            // object.
            Assert.Same(outline._texture, material.mainTexture);
            Assert.Null(outline.GetComponent<Collider>());
            // After the frame, no collider remains on the decal and no object named Chalk Outline
            // Cam exists.
            Assert.Null(GameObject.Find("Chalk Outline Cam"));
        }

        [Fact]
        public void CameraOcclusionShowsWhatItsRayMissesHidesWhatItHitsAndShowsItAgain()
        {
            GameObject eye = new GameObject("Camera");
            // Only layer 9 is in the mask, and the wall is placed on layer 9 and given a collider
            // so it can be hit.
            Inspector.Set(eye.AddComponent<CameraOcclusion>(), "_layer", (LayerMask)(1 << 9));
            GameObject wallObject = RenderScene.MeshObject("Wall", RenderScene.Quad("Wall"));
            wallObject.SetActive(false);
            wallObject.layer = 9;
            wallObject.transform.position = new Vector3(0f, 0f, 5f);
            wallObject.AddComponent<Collider>();
            MeshRenderer wall = wallObject.GetComponent<MeshRenderer>();
            MeshRenderer cutaway = RenderScene.MeshObject("Cutaway", RenderScene.Quad("Cutaway"), wallObject.transform).GetComponent<MeshRenderer>();
            CameraOcclusionObjects occluder = wallObject.AddComponent<CameraOcclusionObjects>();
            Inspector.Set(occluder, "_hide", new Renderer[] { wall });
            Inspector.Set(occluder, "_reveal", new Renderer[] { cutaway });
            eye.transform.position = new Vector3(10f, 0f, 0f);
            wallObject.SetActive(true);

            Frames(3);
            // Active means the wall is shown: it renders normally with shadows on, and the cutaway
            // renderer is off.
            Assert.True(occluder.Active);
            Assert.Equal(ShadowCastingMode.On, wall.shadowCastingMode);
            Assert.False(cutaway.enabled);

            // At the origin the wall is expected to be hit. ShadowsOnly removes it from view but
            // keeps its shadow, and the cutaway is switched on.
            eye.transform.position = Vector3.zero;
            Frames(3);
            Assert.False(occluder.Active);
            Assert.Equal(ShadowCastingMode.ShadowsOnly, wall.shadowCastingMode);
            Assert.True(cutaway.enabled);

            // Moving back must restore the normal mode, so hiding can be undone and is not a
            // one-way switch.
            eye.transform.position = new Vector3(10f, 0f, 0f);
            Frames(3);
            Assert.True(occluder.Active);
            Assert.Equal(ShadowCastingMode.On, wall.shadowCastingMode);
        }

        [Fact]
        public void BezierSplineIsAuthoredAndSampled()
        {
            BezierSpline spline = RenderScene.Spline();
            // The default spline has one curve of four points; AddCurve appends three more, giving
            // seven points and two curves.
            spline.AddCurve();

            Frames(1);

            Assert.Equal(7, spline.ControlPointCount);
            Assert.Equal(2, spline.CurveCount);
            Assert.Equal(new Vector3(7f, 0f, 0f), spline.GetControlPoint(6));
            // 201 samples are 200 steps plus both ends.
            Assert.Equal(201, spline.InterpPoints.Count);
            Assert.Equal(6f, spline.SplineLength, 3);
            // With two curves, t = 0.5 falls on anchor 1, which is control point 3 and is shared
            // by both curves.
            AssertNear(new Vector3(4f, 0f, 0f), spline.GetPoint(0.5f));
            AssertNear(new Vector3(3f, 0f, 0f), spline.GetVelocity(0.5f));

            // After moving the transform, the next frame's samples shift by the same offset, so
            // InterpPoints are stored in world space.
            spline.transform.position = new Vector3(0f, 2f, 0f);
            Frames(1);
            AssertNear(new Vector3(7f, 2f, 0f), spline.InterpPoints[200]);
        }

        [Fact]
        public void AnimationRetargetingRewritesJointsEachFrame()
        {
            // Joint 1 uses the first option and joint 2 the second. The animated joint starts at
            // the given position of (0,1,0).
            Transform[] joints = RenderScene.RetargetRig(new Vector3(0f, 1f, 0f),
                AnimationRetargetingAsset.TransRetargetOptions.relative, AnimationRetargetingAsset.TransRetargetOptions.skeleton);

            Frames(1);

            // Joint 1 (relative): (anim - srcBind) * scale + destBind = ((0,1,0) - (0,1,0)) * 1.5 + (0,0.9,0).
            AssertNear(new Vector3(0f, 0.9f, 0f), joints[1].localPosition);
            // Joint 2 (skeleton): the destination bind pose.
            AssertNear(new Vector3(0f, 0.5f, 0f), joints[2].localPosition);

            // The animation moves the joint: ((0,1.4,0) - (0,1,0)) * 1.5 + (0,0.9,0).
            joints[1].localPosition = new Vector3(0f, 1.4f, 0f);
            Frames(1);
            // The 0.4 change is scaled to 0.6, putting the joint at 1.5; retargeting re-reads the
            // animated value on every frame.
            AssertNear(new Vector3(0f, 1.5f, 0f), joints[1].localPosition);
        }

        [Fact]
        public void BoneRetargetRebindsBonesByName()
        {
            Transform[] ownBones = { new GameObject("Hip").transform, new GameObject("Spine").transform, new GameObject("Tail").transform };
            // The target bones are in a different order and have no Tail.
            Transform[] targetBones = { new GameObject("Spine").transform, new GameObject("Hip").transform };
            SkinnedMeshRenderer target = new GameObject("Target").AddComponent<SkinnedMeshRenderer>();
            target.bones = targetBones;
            GameObject skin = new GameObject("Suit");
            SkinnedMeshRenderer renderer = skin.AddComponent<SkinnedMeshRenderer>();
            renderer.bones = ownBones;
            renderer.rootBone = ownBones[0];
            Inspector.Set(skin.AddComponent<BoneRetarget>(), "targetSkin", target);

            Frames(1);

            // Each own bone is swapped for the target bone with the same name, keeping the
            // renderer's own bone order; Tail has no match and becomes null.
            Assert.Equal(new[] { targetBones[1], targetBones[0], null }, renderer.bones);
            // The root bone Hip is rebound by name as well.
            Assert.Same(targetBones[1], renderer.rootBone);
        }

        [Fact]
        public void CurveDriverSetsIkWeightsAndPlacesTargetsInTheirSpaces()
        {
            GameObject character = new GameObject("Character");
            character.SetActive(false);
            character.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
            Transform root = new GameObject("godnode_M_1_godNode_bind").transform;
            root.SetParent(character.transform);
            root.position = new Vector3(1f, 0f, 1f);
            FullBodyBipedIK ik = character.AddComponent<FullBodyBipedIK>();
            IKEffector[] effectors = { ik.solver.leftHandEffector, ik.solver.rightHandEffector, ik.solver.leftFootEffector, ik.solver.rightFootEffector };
            // Each effector's target gets its own offset parent. The driver moves the offset into
            // the chosen space and, for the weapon space, places the target itself.
            foreach (IKEffector effector in effectors)
            {
                Transform offset = new GameObject("Offset").transform;
                offset.SetParent(character.transform, false);
                effector.target = new GameObject("Target").transform;
                effector.target.SetParent(offset);
            }
            Animator animator = character.AddComponent<Animator>();
            animator.SetFloat("LeftArmIKWeight", 0.75f);
            // Space 0 picks the target character's first IK space transform; −2 picks the weapon
            // space.
            animator.SetFloat("LeftArmIKSpace", 0f);
            animator.SetFloat("RightArmIKWeight", 1f);
            animator.SetFloat("RightArmIKSpace", -2f);
            FIK_FBCurveDriver driver = character.AddComponent<FIK_FBCurveDriver>();
            // useMechanim makes the driver read the Animator parameters set above.
            driver.useMechanim = true;
            driver.weaponSpace = new GameObject("Weapon").transform;
            driver.weaponSpace.position = new Vector3(0f, 1.5f, 0.5f);
            driver.weaponSpace.rotation = Quaternion.Euler(0f, 90f, 0f);
            character.SetActive(true);
            GameObject enemy = new GameObject("Enemy");
            Transform space = new GameObject("IKSpace_M_1_pelvis_bind").transform;
            space.position = new Vector3(4f, 1f, 0f);
            enemy.AddComponent<IKSpaces>().IKSpaceTransforms.Add(space);
            // The target character is set after activation, and its IKSpaces list supplies the
            // transform that space 0 resolves to.
            driver.SetTargetCharacter(enemy);

            Frames(1);

            Assert.Equal(0.75f, ik.solver.leftHandEffector.positionWeight);
            // The left arm's bend constraint follows the same weight as its hand position.
            Assert.Equal(0.75f, ik.solver.leftArmChain.bendConstraint.weight);
            Assert.Equal(1f, ik.solver.rightHandEffector.rotationWeight);
            // No foot parameters were set, so the left foot's weight stays 0.
            Assert.Equal(0f, ik.solver.leftFootEffector.positionWeight);
            AssertNear(space.position, effectors[0].target.parent.position);
            // For the weapon space, the offset stays on the root while the target itself takes the
            // weapon's position and rotation.
            AssertNear(root.position, effectors[1].target.parent.position);
            AssertNear(driver.weaponSpace.position, effectors[1].target.position);
            Assert.True(Quaternion.Angle(driver.weaponSpace.rotation, effectors[1].target.rotation) < 0.01f);
            // The left foot, with no space parameter, sits at the root.
            AssertNear(root.position, effectors[2].target.parent.position);
        }

        [Fact]
        public void PoolsReuseTheirObjectsFirstInFirstOut()
        {
            // A root named _Game must exist, because pooled objects are parented under it.
            Transform game = new GameObject("_Game").transform;
            GameObject prefab = RenderScene.MeshObject("Bullet Hole", RenderScene.Quad("Hole"));
            prefab.AddComponent<GridObject>();
            ComponentPool<GridObject> pool = new ComponentPool<GridObject>(prefab);

            GameObject first = pool.Take(new Vector3(1f, 0f, 0f));
            GameObject second = pool.Take();
            Assert.Same(game, first.transform.parent);
            Assert.Equal(new Vector3(1f, 0f, 0f), first.transform.position);
            // GetComponent hands back the pooled instance's own GridObject.
            Assert.Same(first.GetComponent<GridObject>(), pool.GetComponent(first));

            // Objects are returned second, then first, and Return deactivates them.
            pool.Return(second);
            pool.Return(first);
            Assert.False(second.activeSelf);
            Object.DestroyImmediate(second);
            // Under first-in-first-out, second would come out next; because it has been destroyed,
            // it is skipped and first comes out instead.
            Assert.Same(first, pool.Take(Vector3.zero));    // the destroyed entry is skipped
            Assert.True(first.activeSelf);
            // The queue is now empty, so Take must create a new instance.
            Assert.NotSame(first, pool.Take());

            InstancedObjectPool instanced = new InstancedObjectPool(prefab);
            GameObject a = instanced.Take(), b = instanced.Take();
            // Each instance gets its own property block object.
            Assert.NotSame(instanced.GetPropertyBlock(a), instanced.GetPropertyBlock(b));
        }

        [Fact]
        public void TimelineParticlesComeFromTheirPoolAndGoBack()
        {
            // The _Game root is created first, because pooled particles parent themselves under
            // it.
            new GameObject("_Game");

            TimelineParticle flash = TimelineParticle.GetTimelineParticle(TimelineParticle.ParticleType.MuzzleFlash);

            Assert.Equal("_Game", flash.transform.parent.name);
            ParticleSystem particles = flash.GetComponent<ParticleSystem>();
            Assert.True(particles.isPlaying);
            // The system is playing although play-on-awake is off, so taking it from the pool
            // started it.
            Assert.False(particles.main.playOnAwake);
            Assert.Equal(TimelineParticle.ParticleType.MuzzleFlash, flash.GetSaveTimelineParticle().m_ParticleType);

            // KillParticle deactivates the particle and returns it to its type's pool.
            flash.KillParticle();
            Assert.False(flash.gameObject.activeSelf);
            // The same instance comes back for the same type and is playing again.
            Assert.Same(flash, TimelineParticle.GetTimelineParticle(TimelineParticle.ParticleType.MuzzleFlash));
            Assert.True(particles.isPlaying);
            // A different type draws from a different pool.
            Assert.NotSame(flash, TimelineParticle.GetTimelineParticle(TimelineParticle.ParticleType.BloodSplatter));
        }

        // ---------------------------------------------------------------- rules

        [Fact]
        public void SplineCurveVelocityUsesThatCurvesPoints()
        {
            BezierSpline spline = RenderScene.Spline();
            spline.AddCurve();
            // Control point 5 belongs to curve 1 (points 3 to 6), so that curve is bent and its
            // velocity varies along it.
            spline.SetControlPoint(5, new Vector3(6f, 2f, 0f));

            // Global t of 0.75 is local 0.5 on curve 1, and 0.25 is local 0.5 on curve 0; each
            // overload must use its own curve's points.
            AssertNear(spline.GetVelocity(0.75f), spline.GetVelocity(1, 0.5f));
            AssertNear(spline.GetVelocity(0.25f), spline.GetVelocity(0, 0.5f));
        }

        [Theory]
        [InlineData(0.25f, 0, 0.5f)]
        [InlineData(0.75f, 1, 0.5f)]
        [InlineData(1f, 1, 1f)]
        public void SplineTMapsToAnchorAndProgress(float t, int anchor, float progress)
        {
            BezierSpline spline = RenderScene.Spline();
            spline.AddCurve();

            // Each of the two curves covers half of t. At t = 0.75 the curve is 1 and progress is
            // (0.75 − 0.5) × 2 = 0.5. At t = 1 the last curve is kept with progress 1, instead of
            // a third anchor.
            Assert.Equal(anchor, spline.GetAnchorFromT(t));
            Assert.Equal(progress, spline.GetAnchorProgressFromT(t), 5);
            // Anchors sit at every third control point, and points 3k to 3k+2 map back to anchor
            // k.
            Assert.Equal(anchor * 3, spline.AnchorToPoint(anchor));
            Assert.Equal(anchor, spline.PointToAnchor(anchor * 3 + 2));
            // With two curves, anchor k starts at t = k / 2.
            Assert.Equal(anchor / 2f, spline.GetTofAnchor(anchor), 5);
        }

        [Theory]
        [InlineData(1f, 6f)]
        public void SplineLengthAtTReadsTheSampleAtT(float t, float length)
        {
            BezierSpline spline = RenderScene.Spline();
            spline.AddCurve();
            // As sampled at 200 steps: entry k is the length from t = 0 to t = k / 200.
            spline.lengthSums = Enumerable.Range(0, 201).Select(k => 6f * k / 200f).ToList();

            // With uniform sums, Length(1) reads the last entry, 6; TfromLength inverts it, and
            // MapT returns t unchanged.
            Assert.Equal(length, spline.Length(t), 4);
            Assert.Equal(t, spline.TfromLength(length), 4);
            Assert.Equal(t, spline.MapT(t), 4);
        }

        [Theory]
        [InlineData(BezierControlPointMode.Free, 5f, 0f)]
        [InlineData(BezierControlPointMode.Aligned, 4.7071068f, -0.7071068f)]
        [InlineData(BezierControlPointMode.Mirrored, 5f, -1f)]
        public void SplineModeShapesTheOppositeHandle(BezierControlPointMode mode, float x, float y)
        {
            BezierSpline spline = RenderScene.Spline();
            spline.AddCurve();
            spline.SetControlPointMode(3, mode);

            // Anchor 3 is at (4,0,0), the t = 0.5 point, and point 4 starts at (5,0,0), as the
            // Free case shows. Mirrored reflects (3,1) through the anchor to (5,−1). Aligned keeps
            // handle length 1 along (1,−1)/√2, giving (4.7071, −0.7071).
            spline.SetControlPoint(2, new Vector3(3f, 1f, 0f));

            AssertNear(new Vector3(x, y, 0f), spline.GetControlPoint(4));
            // The mode set on point 3 belongs to the anchor's group, so point 4 reports it too.
            Assert.Equal(mode, spline.GetControlPointMode(4));
        }

        [Fact]
        public void SplineLoopJoinsItsEndsAndCircularizePutsAnchorsOnTheCircle()
        {
            BezierSpline spline = RenderScene.Spline();
            spline.AddCurve();
            spline.Loop = true;
            // Looping ties the last anchor to the first.
            Assert.Equal(spline.GetControlPoint(0), spline.GetControlPoint(6));

            spline.SetControlPoint(6, new Vector3(1f, 0f, 1f));
            Assert.Equal(new Vector3(1f, 0f, 1f), spline.GetControlPoint(0));
            // Moving point 6 moves point 0 with it, and handle 1 ends one unit along x from the
            // new anchor.
            Assert.Equal(new Vector3(2f, 0f, 1f), spline.GetControlPoint(1));

            spline.AddCurve();
            spline.AddCurve();
            // Two more curves make four. Circularize(2) puts each anchor at radius 2, and curve
            // midpoints stay within 2.5% of that radius.
            spline.Circularize(2f);
            for (int anchor = 0; anchor < spline.AnchorCount; anchor++)
            {
                Assert.Equal(2f, spline.GetAnchor(anchor).magnitude, 4);
            }
            Assert.InRange(spline.GetPoint(0.125f).magnitude, 1.95f, 2.05f);

            // The default open spline has one curve, which becomes a half circle.
            BezierSpline open = RenderScene.Spline();
            // A single open curve becomes a half circle, so its midpoint also lies near radius 2.
            open.Circularize(2f);
            Assert.InRange(open.GetPoint(0.5f).magnitude, 1.95f, 2.05f);
        }

        [Theory]
        [InlineData(0, 0, 0, 0, 0f)]
        [InlineData(5, 1, 2, 0, 0.5f)]
        [InlineData(2, 3, 1, 1, 0.5f)]
        [InlineData(3, 2, 1, 1, 0f)]
        public void GradientGridPixelPicksItsCellAndHeight(int x, int y, int column, int row, float t)
        {
            GradientTexture generator = ScriptableObject.CreateInstance<GradientTexture>();
            // A 6 × 4 texture split into 3 columns and 2 rows gives 2 × 2 cells, and t is the
            // pixel's height within its cell over the cell height. For example, (5,1) gives column
            // 2, row 0, t = 1/2, and (3,2) gives column 1, row 1, t = 0.
            generator.m_gradientGrid = new GradientTexture.GradientGrid(3, 2, 6, 4);
            Color[,] colors = { { Color.red, Color.green, Color.blue }, { Color.white, Color.black, Color.yellow } };
            for (int r = 0; r < 2; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    GradientTexture.BlendedGradient cell = generator.m_gradientGrid.gradients[r].gradients[c];
                    cell.gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) },
                        new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
                    cell.factor = 0.5f;
                    cell.color = colors[r, c];
                    generator.m_gradientGrid.gradients[r].gradients[c] = cell;
                }
            }

            Color pixel = generator.Texture.GetPixel(x, y);

            // Each pixel is Lerp(cell colour, gradient at t, 0.5), the grey at t being (t, t, t,
            // 1).
            Assert.Equal(Color.Lerp(colors[row, column], new Color(t, t, t, 1f), 0.5f), pixel);
        }

#pragma warning disable CS0618
        [Theory]
        [InlineData(4, 0)]
        [InlineData(10, 2)]
        public void GradientStripColumnsFallIntoThreeBands(int x, int strip)
        {
            GradientStripTexture generator = ScriptableObject.CreateInstance<GradientStripTexture>();
            GradientStrip[] strips = { generator.strip1, generator.strip2, generator.strip3 };

            Texture2D texture = generator.Texture;

            // Columns 4 and 10 fall into strips 0 and 2. The top row is colour1, and row 5
            // evaluates the strip at 5/15, so rows span 0 to 1 over 16 pixels.
            Assert.Equal(strips[strip].color1, texture.GetPixel(x, 15));
            Assert.Equal(strips[strip].Evaluate(5f / 15f), texture.GetPixel(x, 5));
        }
#pragma warning restore CS0618

        [Fact]
        public void MaskValuesSurviveTheRoundTripThroughUv()
        {
            // Every byte from 0 to 255 must survive the float round trip unchanged; any that fail
            // are collected so the failure lists them.
            List<int> broken = Enumerable.Range(0, 256)
                .Where(i => MaskUVEncoder.BitMaskFloatToInt(MaskUVEncoder.BitMaskIntToFloat(i)) != i).ToList();

            Assert.Empty(broken);
            // All eight bits set must encode to the top value, 255.
            Assert.Equal(255, MaskUVEncoder.BitMaskFloatToInt(MaskUVEncoder.MaskToFloat((InfernoBitMask)255)));
        }

        [Fact]
        public void MaskOnAProBuilderObjectIsWrittenThroughProBuilder()
        {
            GameObject ramp = RenderScene.MeshObject("Ramp", RenderScene.Quad("Ramp"));
            ProBuilder.Core.pb_Object shape = ramp.AddComponent<ProBuilder.Core.pb_Object>();
            Inspector.Set(shape, "_vertices", ramp.GetComponent<MeshFilter>().sharedMesh.vertices);
            MeshEncodeeMask mask = ramp.AddComponent<MeshEncodeeMask>();
            mask.m_mask = InfernoBitMask.Bit8;

            mask.Set();

            // With a pb_Object present, the mask is written to the ProBuilder shape's uv3 as well
            // as the Unity mesh, and both must agree.
            Assert.All(shape.uv3, uv => Assert.Equal(128f / 255f, uv.x, 6));
            Assert.All(ramp.GetComponent<MeshFilter>().sharedMesh.uv3, uv => Assert.Equal(128f / 255f, uv.x, 6));
        }

        [Fact]
        public void FogCellCornersCountTheirActiveNeighbours()
        {
            // FogLevel is called here only for its side effects; the returned scene is not kept.
            RenderScene.FogLevel();
            // Create(8) gives an 8 × 8 grid, and every cell is set active except (2,2).
            FogOfWarState state = FogOfWarState.Create(8);
            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    state.SetCellActive(x, z, !(x == 2 && z == 2));
                }
            }

            // PopulateCellStates must run after the active flags are set, since the corner values
            // come from them.
            state.PopulateCellStates();

            // (1,2) has the hidden (2,2) as its right-hand neighbour (3): corners 2 and 3 are half.
            Assert.Equal(new[] { 1f, 1f, 0.5f, 0.5f, 1f, 1f }, state.GetCell(1, 2).state);
            // A cell with a half corner is not complete. (1,1) stays complete, so (2,2) is not
            // among its neighbours.
            Assert.False(state.GetCellComplete(1, 2));
            Assert.True(state.GetCellComplete(1, 1));
            // Off the grid counts as hidden: (0,0) has only neighbours 2 and 3.
            Assert.Equal(new[] { 0f, 0.5f, 1f, 0.5f, 0f, 0f }, state.GetCell(0, 0).state);
            FogOfWarState.StateCell hidden = state.GetCell(2, 2);
            // A hidden cell's centre is 0, and a visible cell's centre is 1 even when some of its
            // corners are half.
            Assert.Equal(0f, hidden.GetCenterValue());
            Assert.Equal(1f, state.GetCell(1, 2).GetCenterValue());

            FogOfWarState other = FogOfWarState.Create(8);
            Assert.False(state.Equals(other));
            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    other.SetCellActive(x, z, state.GetCellActive(x, z));
                }
            }
            // other never had PopulateCellStates run on it, yet it compares equal once its active
            // flags match, so Equals depends only on those flags.
            Assert.True(state.Equals(other));
        }

        [Theory]
        [InlineData(AnimationRetargetingAsset.TransRetargetOptions.skeleton, 0.9f)]
        [InlineData(AnimationRetargetingAsset.TransRetargetOptions.scaled, 0.5f)]
        [InlineData(AnimationRetargetingAsset.TransRetargetOptions.relative, 0.9f)]
        [InlineData(AnimationRetargetingAsset.TransRetargetOptions.bindDelta, 1.25f)]
        public void RetargetingAnUnchangedPoseHoldsSteady(AnimationRetargetingAsset.TransRetargetOptions method, float y)
        {
            // Both joints use the same method, and only joint 1 is checked after four frames, so
            // repeated frames must not drift the pose.
            Transform[] joints = RenderScene.RetargetRig(new Vector3(0f, 1f, 0f), method, method);

            Frames(4);

            AssertNear(new Vector3(0f, y, 0f), joints[1].localPosition);
        }

        // ---------------------------------------------------------------- helpers

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // Passes when the two vectors are less than 0.001 apart; both values appear in the
            // failure message.
            Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
        }
    }
}
