/*
 * Holds one registry of shader property names in two forms: the exact strings shaders declare, and
 * the integer IDs Unity assigns to those strings. Each ShaderIDs field is computed from its
 * ShaderProperties field when ShaderIDs is first used, so the two lists stay matched only through
 * those explicit references. Callers may use either form, and both reach the same property.
 * InfernoPipeline reads ObscureColor and writes CameraEdgeTexture by string, and it writes WarpMap
 * and InfernoTime by ID. To add a property, add the string here and, if callers want an ID, add a
 * matching ShaderIDs entry that points at it.
 */
using UnityEngine;

namespace Inferno
{
    /// <summary>
    /// Holds the literal property names. Each value must match the name declared in the shaders
    /// character for character, leading underscore included, because Unity looks properties up by
    /// exact string. A misspelt name raises no error; the value simply never reaches the shader.
    /// The fields are static readonly rather than const, so they cannot be used in attribute
    /// arguments or switch case labels. Not every name the code uses lives here: InfernoF writes
    /// _bitValues and _bitValuesFloat, and InfernoPipeline resolves _Lighting, each by its own
    /// literal.
    /// </summary>
    public static class ShaderProperties
    {
        /// <summary>
        /// InfernoPipeline.OnPreRender sets this as a global texture every frame, pointing at the
        /// temporary edge texture it has just filled. OnPostRender then releases that texture, so
        /// the global is only valid during that camera's render.
        /// </summary>
        public static readonly string CameraEdgeTexture = "_CameraEdgeTexture";
        public static readonly string GradientTex = "_GradientTex";
        public static readonly string GradientClamp = "_GradientClamp";
        public static readonly string ShadowColor = "_ShadowColor";
        public static readonly string BlackColor = "_BlackColor";
        public static readonly string WhiteColor = "_WhiteColor";
        public static readonly string GlobalTintColor = "_GlobalTintColor";
        /// <summary>
        /// InfernoPipeline reads only this global colour's alpha. Above zero, it chooses
        /// RGB111110Float for the replacement texture and RG16 for the edge texture; at zero or
        /// below, it chooses RFloat and R8.
        /// </summary>
        public static readonly string ObscureColor = "_ObscureColor";
        public static readonly string FogStart = "_FogStart";
        public static readonly string FogEnd = "_FogEnd";
        public static readonly string FogColor = "_FogColor";

        /// <summary>
        /// The paper and paper-mask entries below are plain name pairs like the rest. They have no
        /// effect on which other properties exist, and their grouping here is for reading only.
        /// </summary>
        public static readonly string PaperTex = "_PaperTex";
        public static readonly string PaperImpact = "_PaperImpact";
        public static readonly string PaperScale = "_PaperScale";

        public static readonly string PaperMaskTex = "_PaperMaskTex";
        public static readonly string PaperMaskScale = "_PaperMaskScale";
        public static readonly string PaperMaskRangeMax = "_PaperMaskRangeMax";
        public static readonly string PaperMaskRangeMin = "_PaperMaskRangeMin";

        /// <summary>
        /// The names from here to the end are registered in the same way as those above. Their
        /// order in this class has no meaning, because each ID field names its source string
        /// explicitly.
        /// </summary>
        public static readonly string ColorTint = "_ColorTint";
        public static readonly string ColorBoost = "_ColorBoost";
        public static readonly string MainTex = "_MainTex";
        public static readonly string GlobalTintFactor = "_GlobalTintFactor";
        public static readonly string DetailBias = "_DetailBias";
        public static readonly string XZRotation = "_XZRotation";
        public static readonly string ColorOffsetTex = "_ColorOffsetTex";
        public static readonly string ColorOffsetFactor = "_ColorOffsetFactor";
        public static readonly string ColorOffsetScale = "_ColorOffsetScale";
        public static readonly string ColorOffsetPosition = "_ColorOffsetPosition";
        public static readonly string ShadowOffsetX = "_ShadowOffsetX";
        public static readonly string ShadowOffsetY = "_ShadowOffsetY";
        public static readonly string DecalTex = "_DecalTex";
        public static readonly string DecalImpact = "_DecalImpact";
        public static readonly string EdgeTex = "_EdgeTex";
        public static readonly string EdgeCutoff = "_EdgeCutoff";
        public static readonly string EdgePush = "_EdgePush";
        public static readonly string EdgeScale = "_EdgeScale";
        public static readonly string EdgeDivisions = "_EdgeDivisions";
        public static readonly string ThresholdTex = "_ThresholdTex";
        public static readonly string ThresholdScale = "_ThresholdScale";
        public static readonly string ThresholdOffset = "_ThresholdOffset";
        public static readonly string ThresholdRange = "_ThresholdRange";
        public static readonly string ThresholdRangeAuto = "_ThresholdRangeAuto";
        public static readonly string ThresholdImpact = "_ThresholdImpact";
        public static readonly string AlphaTex = "_AlphaTex";
        public static readonly string AlphaCutoff = "_AlphaCutoff";
        public static readonly string IgnoreShadows = "_IgnoreShadows";
        public static readonly string FresCutoff = "_FresCutoff";
        public static readonly string FresFalloff = "_FresFalloff";
        public static readonly string NormalTex = "_NormalTex";
        public static readonly string NormalImpact = "_NormalImpact";
        public static readonly string RimColor = "_RimColor";
        public static readonly string RimCutoff = "_RimCutoff";
        public static readonly string RimDetailImpact = "_RimDetailImpact";
        public static readonly string RimDirection = "_RimDirection";
        public static readonly string InvertTex = "_InvertTex";
        public static readonly string InvertScale = "_InvertScale";
        public static readonly string InvertCutoff = "_InvertCutoff";
        public static readonly string InvertFalloff = "_InvertFalloff";
        public static readonly string DetailEdgeTex = "_DetailEdgeTex";
        public static readonly string DetailEdgeCutoff = "_DetailEdgeCutoff";
        public static readonly string DetailEdgePush = "_DetailEdgePush";
        public static readonly string BitMask = "_BitMask";
        public static readonly string WGTop = "_WGTop";
        public static readonly string WGBottom = "_WGBottom";
        public static readonly string WGImpact = "_WGImpact";
        public static readonly string WGLocalImpact = "_WGLocalImpact";
        public static readonly string WGOffset = "_WGOffset";
        public static readonly string WGLUT = "_WGLUT";
        public static readonly string BlackTop = "_BlackTop";
        public static readonly string BlackBottom = "_BlackBottom";
        /// <summary>
        /// InfernoPipeline.Init pushes the pipeline's warp texture under this name, through its ID,
        /// only when that texture is assigned. With no texture assigned, whatever global value was
        /// set before stays in place.
        /// </summary>
        public static readonly string WarpMap = "_WarpMap";
        public static readonly string CameraRect = "_CameraRect";
        public static readonly string HullEdgeMultiplier = "_HullEdgeMultiplier";
        /// <summary>
        /// InfernoPipeline.Update adds the frame's delta time to a running total and publishes it
        /// under this name. This happens only while the timeline reports playing and cutscene mode
        /// is off, so the value pauses rather than resets.
        /// </summary>
        public static readonly string InfernoTime = "_InfernoTime";
    }
    /// <summary>
    /// Integer handles for the same names. Shader.PropertyToID gives the same int for the same
    /// string for the rest of the run, so each ID is computed once at type initialization and
    /// reused. This spares a string lookup on every set or get. The field names mirror
    /// ShaderProperties one to one. The declaration order differs in one place, where MainTex comes
    /// before ColorTint here but after ColorBoost there; this is harmless because each field
    /// references its string by name.
    /// </summary>
    public static class ShaderIDs
    {
        /// <summary>
        /// Reading a ShaderProperties field here triggers that class's static initialization first.
        /// The source string is therefore always assigned before PropertyToID sees it, whichever
        /// class is touched first.
        /// </summary>
        public static readonly int CameraEdgeTexture = Shader.PropertyToID(ShaderProperties.CameraEdgeTexture);
        public static readonly int GradientTex = Shader.PropertyToID(ShaderProperties.GradientTex);
        public static readonly int GradientClamp = Shader.PropertyToID(ShaderProperties.GradientClamp);
        public static readonly int ShadowColor = Shader.PropertyToID(ShaderProperties.ShadowColor);
        public static readonly int BlackColor = Shader.PropertyToID(ShaderProperties.BlackColor);
        public static readonly int WhiteColor = Shader.PropertyToID(ShaderProperties.WhiteColor);
        public static readonly int GlobalTintColor = Shader.PropertyToID(ShaderProperties.GlobalTintColor);
        /// <summary>
        /// InfernoPipeline reads ObscureColor through the string overload of Shader.GetGlobalColor
        /// rather than this ID. Both resolve to the same global property.
        /// </summary>
        public static readonly int ObscureColor = Shader.PropertyToID(ShaderProperties.ObscureColor);
        public static readonly int FogStart = Shader.PropertyToID(ShaderProperties.FogStart);
        public static readonly int FogEnd = Shader.PropertyToID(ShaderProperties.FogEnd);
        public static readonly int FogColor = Shader.PropertyToID(ShaderProperties.FogColor);

        public static readonly int PaperTex = Shader.PropertyToID(ShaderProperties.PaperTex);
        public static readonly int PaperImpact = Shader.PropertyToID(ShaderProperties.PaperImpact);
        public static readonly int PaperScale = Shader.PropertyToID(ShaderProperties.PaperScale);

        public static readonly int PaperMaskTex = Shader.PropertyToID(ShaderProperties.PaperMaskTex);
        public static readonly int PaperMaskScale = Shader.PropertyToID(ShaderProperties.PaperMaskScale);
        public static readonly int PaperMaskRangeMax = Shader.PropertyToID(ShaderProperties.PaperMaskRangeMax);
        public static readonly int PaperMaskRangeMin = Shader.PropertyToID(ShaderProperties.PaperMaskRangeMin);

        /// <summary>
        /// Unlike the neighbouring names, _MainTex is the conventional main texture property in
        /// Unity. Materials and Graphics.Blit use that same name for their source texture.
        /// </summary>
        public static readonly int MainTex = Shader.PropertyToID(ShaderProperties.MainTex);
        public static readonly int ColorTint = Shader.PropertyToID(ShaderProperties.ColorTint);
        public static readonly int ColorBoost = Shader.PropertyToID(ShaderProperties.ColorBoost);
        public static readonly int GlobalTintFactor = Shader.PropertyToID(ShaderProperties.GlobalTintFactor);
        public static readonly int DetailBias = Shader.PropertyToID(ShaderProperties.DetailBias);
        public static readonly int XZRotation = Shader.PropertyToID(ShaderProperties.XZRotation);
        public static readonly int ColorOffsetTex = Shader.PropertyToID(ShaderProperties.ColorOffsetTex);
        public static readonly int ColorOffsetFactor = Shader.PropertyToID(ShaderProperties.ColorOffsetFactor);
        public static readonly int ColorOffsetScale = Shader.PropertyToID(ShaderProperties.ColorOffsetScale);
        public static readonly int ColorOffsetPosition = Shader.PropertyToID(ShaderProperties.ColorOffsetPosition);
        public static readonly int ShadowOffsetX = Shader.PropertyToID(ShaderProperties.ShadowOffsetX);
        public static readonly int ShadowOffsetY = Shader.PropertyToID(ShaderProperties.ShadowOffsetY);
        public static readonly int DecalTex = Shader.PropertyToID(ShaderProperties.DecalTex);
        public static readonly int DecalImpact = Shader.PropertyToID(ShaderProperties.DecalImpact);
        public static readonly int EdgeTex = Shader.PropertyToID(ShaderProperties.EdgeTex);
        public static readonly int EdgeCutoff = Shader.PropertyToID(ShaderProperties.EdgeCutoff);
        public static readonly int EdgePush = Shader.PropertyToID(ShaderProperties.EdgePush);
        public static readonly int EdgeScale = Shader.PropertyToID(ShaderProperties.EdgeScale);
        public static readonly int EdgeDivisions = Shader.PropertyToID(ShaderProperties.EdgeDivisions);
        public static readonly int ThresholdTex = Shader.PropertyToID(ShaderProperties.ThresholdTex);
        public static readonly int ThresholdScale = Shader.PropertyToID(ShaderProperties.ThresholdScale);
        public static readonly int ThresholdOffset = Shader.PropertyToID(ShaderProperties.ThresholdOffset);
        public static readonly int ThresholdRange = Shader.PropertyToID(ShaderProperties.ThresholdRange);
        public static readonly int ThresholdRangeAuto = Shader.PropertyToID(ShaderProperties.ThresholdRangeAuto);
        public static readonly int ThresholdImpact = Shader.PropertyToID(ShaderProperties.ThresholdImpact);
        public static readonly int AlphaTex = Shader.PropertyToID(ShaderProperties.AlphaTex);
        public static readonly int AlphaCutoff = Shader.PropertyToID(ShaderProperties.AlphaCutoff);
        public static readonly int IgnoreShadows = Shader.PropertyToID(ShaderProperties.IgnoreShadows);
        public static readonly int FresCutoff = Shader.PropertyToID(ShaderProperties.FresCutoff);
        public static readonly int FresFalloff = Shader.PropertyToID(ShaderProperties.FresFalloff);
        public static readonly int NormalTex = Shader.PropertyToID(ShaderProperties.NormalTex);
        public static readonly int NormalImpact = Shader.PropertyToID(ShaderProperties.NormalImpact);
        public static readonly int RimColor = Shader.PropertyToID(ShaderProperties.RimColor);
        public static readonly int RimCutoff = Shader.PropertyToID(ShaderProperties.RimCutoff);
        public static readonly int RimDetailImpact = Shader.PropertyToID(ShaderProperties.RimDetailImpact);
        public static readonly int RimDirection = Shader.PropertyToID(ShaderProperties.RimDirection);
        public static readonly int InvertTex = Shader.PropertyToID(ShaderProperties.InvertTex);
        public static readonly int InvertScale = Shader.PropertyToID(ShaderProperties.InvertScale);
        public static readonly int InvertCutoff = Shader.PropertyToID(ShaderProperties.InvertCutoff);
        public static readonly int InvertFalloff = Shader.PropertyToID(ShaderProperties.InvertFalloff);
        public static readonly int DetailEdgeTex = Shader.PropertyToID(ShaderProperties.DetailEdgeTex);
        public static readonly int DetailEdgeCutoff = Shader.PropertyToID(ShaderProperties.DetailEdgeCutoff);
        public static readonly int DetailEdgePush = Shader.PropertyToID(ShaderProperties.DetailEdgePush);
        public static readonly int BitMask = Shader.PropertyToID(ShaderProperties.BitMask);
        public static readonly int WGTop = Shader.PropertyToID(ShaderProperties.WGTop);
        public static readonly int WGBottom = Shader.PropertyToID(ShaderProperties.WGBottom);
        public static readonly int WGImpact = Shader.PropertyToID(ShaderProperties.WGImpact);
        public static readonly int WGLocalImpact = Shader.PropertyToID(ShaderProperties.WGLocalImpact);
        public static readonly int WGOffset = Shader.PropertyToID(ShaderProperties.WGOffset);
        public static readonly int WGLUT = Shader.PropertyToID(ShaderProperties.WGLUT);
        public static readonly int BlackTop = Shader.PropertyToID(ShaderProperties.BlackTop);
        public static readonly int BlackBottom = Shader.PropertyToID(ShaderProperties.BlackBottom);
        /// <summary>
        /// Used by InfernoPipeline.Init when it sets the global warp texture.
        /// </summary>
        public static readonly int WarpMap = Shader.PropertyToID(ShaderProperties.WarpMap);
        public static readonly int CameraRect = Shader.PropertyToID(ShaderProperties.CameraRect);
        public static readonly int HullEdgeMultiplier = Shader.PropertyToID(ShaderProperties.HullEdgeMultiplier);
        /// <summary>
        /// Used by InfernoPipeline.Update on each frame that shaders should update. Having the ID
        /// cached here spares a string lookup on each of those calls.
        /// </summary>
        public static readonly int InfernoTime = Shader.PropertyToID(ShaderProperties.InfernoTime);
    }
}
