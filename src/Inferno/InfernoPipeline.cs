using UnityEngine;
using UnityEngine.Rendering;

namespace Inferno
{
    /// <summary>
    /// Runs in edit mode and in the scene view too, so OnEnable, Update and the render callbacks
    /// also fire in the editor. Execution order 100 places them after scripts left at the default
    /// order.
    /// </summary>
    [ImageEffectAllowedInSceneView]
    [ExecuteInEditMode]
    [DefaultExecutionOrder(100)]
    public class InfernoPipeline : MonoBehaviour
    {
        [SerializeField] Shader _shader;    //Shader used for the replacement rendering
        [SerializeField] Shader _pipelineShader;   //Shader used to convert lighting to Inferno compatible lighting texture.
        Material _pipelineMat;  //Material for the pipelineShader.
        public Camera Cam { get; private set; }     //The camera being used.
        Camera _replacementCam;    //The replacement camera used to draw the replacement geometry.
        RenderTexture _replacementTexture;  //The render texture used by the replacement camera.
        RenderTexture _edgeTex; //The edge texture generated from the replacement camera's output.
        /// <summary>
        /// Full viewport. It is reapplied after CopyFrom, which would otherwise copy the main
        /// camera's rect, while the target texture already has the camera's full pixel size.
        /// </summary>
        Rect _replacementRect = new Rect(0, 0, 1, 1);   //The Rect set on the replacement cam. 
        CommandBuffer _cmd;     //Buffer used by main camera to convert final lighting to Inferno lighting texture.
        int pixelWidth;
        int pixelHeight;

        /// <summary>
        /// Material for the pipelineShader.
        /// </summary>
        Material PipelineMat
        {
            get
            {
                // Created on first use, and again if the material has been destroyed, because
                // Unity's null check treats a destroyed object as null. Pass 0 processes lighting
                // and pass 1 builds the edge texture.
                _pipelineMat = _pipelineMat == null ? new Material(_pipelineShader) : _pipelineMat;
                return _pipelineMat;
            }
        }

        //CameraEvent that determines when the CommandBufffer is executed.
        CameraEvent _event = CameraEvent.AfterLighting;

        //PaperSettings for the camera to use.
        [SerializeField] PaperSettings _paperSetting;

        //Warp texture for the fog of war.
        [SerializeField] Texture _warpTex;

        #region ONENABLE/ONDISABLE/INIT
        private void OnEnable()
        {
            Init();
        }
        void Init()
        {
            // Setting enabled to false here triggers OnDisable. The same check there returns
            // before it touches the buffer, which was never built.
            if (NotCorrectlyAssigned)
            {
                enabled = false;
                Debug.Log(name + "'s Inferno pipeline isn't assigned correctly, disabling", this);
                return;
            }

            if (_warpTex != null)
            {
                Shader.SetGlobalTexture(ShaderIDs.WarpMap, _warpTex);
            }
            _paperSetting.Set();
            Debug.Log("initalizing inferno camera: " + name);
            Cam = GetComponent<Camera>();
            _replacementCam = new GameObject("replacement camera", typeof(Camera)).GetComponent<Camera>();
            // Kept disabled so it renders only when RenderWithShader is called. It is also hidden
            // and never saved with the scene.
            _replacementCam.enabled = false;
            _replacementCam.gameObject.hideFlags = HideFlags.HideAndDontSave;
            BuildProcessLightingBuffer();
        }
        void BuildProcessLightingBuffer()
        {
            // Reused across size changes. Clear drops the old commands so they are not recorded
            // twice on the camera.
            if (_cmd == null)
            {
                _cmd = new CommandBuffer();
                _cmd.name = "Processing Lighting buffer";
            }
            else
            {
                _cmd.Clear();
            }

            // Cached so CheckCameraSize can tell when the temporary texture size baked into the
            // buffer no longer matches.
            pixelWidth = Cam.pixelWidth;
            pixelHeight = Cam.pixelHeight;
            _cmd.GetTemporaryRT(lightingID, pixelWidth, pixelHeight, 16, FilterMode.Point, RenderTextureFormat.DefaultHDR);
            // The lighting buffer cannot be read and written in one blit, so it is copied out
            // first and then written back through pass 0.
            _cmd.Blit(BuiltinRenderTextureType.PrepassLight, lightingID);
            _cmd.Blit(lightingID, BuiltinRenderTextureType.PrepassLight, PipelineMat, 0);
            Cam.AddCommandBuffer(_event, _cmd);
        }
        void RemoveProcessLightingBuffer()
        {
            Cam.RemoveCommandBuffer(_event, _cmd);
        }
        readonly int lightingID = Shader.PropertyToID("_Lighting");
        private void OnDisable()
        {
            // Nothing was built when the assets were missing, so there is nothing to remove.
            if (NotCorrectlyAssigned)
            {
                return;
            }
            RemoveProcessLightingBuffer();
            if (_replacementCam != null)
            {
                DestroyImmediate(_replacementCam.gameObject);
            }
        }

        //returns true if the two necessary assets are not assigned.
        bool NotCorrectlyAssigned { get { return _shader == null || _pipelineShader == null; } }

        /// <summary>
        /// Determins whether the edge texture should be a simple one channel edge or a two channel edge with a w warp texture.
        /// </summary>
        bool ObscueEdge { get { return Shader.GetGlobalColor(ShaderProperties.ObscureColor).a > 0; } }

        void CheckCameraSize()
        {
            if (pixelWidth != Cam.pixelWidth || pixelHeight != Cam.pixelHeight)
            {
                RemoveProcessLightingBuffer();
                BuildProcessLightingBuffer();
            }
        }

        #endregion

        #region RENDERING
        void OnPreRender()
        {
            if (NotCorrectlyAssigned)
            {
                return;
            }

            CheckCameraSize();

            //set up the replacemnt camera
            _replacementCam.CopyFrom(Cam);
            bool obscureEdge = ObscueEdge;
            // Two-channel formats when the global obscure colour has alpha above zero, one-channel
            // formats otherwise.
            _replacementTexture = RenderTexture.GetTemporary(Cam.pixelWidth, Cam.pixelHeight, 16, obscureEdge ? RenderTextureFormat.RGB111110Float : RenderTextureFormat.RFloat);
            _edgeTex = RenderTexture.GetTemporary(Cam.pixelWidth, Cam.pixelHeight, 16, obscureEdge ? RenderTextureFormat.RG16 : RenderTextureFormat.R8);
            // Temporary textures can come back still holding old contents.
            ClearRT(_replacementTexture);
            ClearRT(_edgeTex);
            _replacementCam.targetTexture = _replacementTexture;
            _replacementCam.renderingPath = RenderingPath.Forward;
            if (FogOfWar.Active)
            {
                _replacementCam.cullingMask = ~(1 << 3 | 1 << 6 | 1 << 7 | 1 << 18 | 1 << 19);
            }
            _replacementCam.rect = _replacementRect;

            //Render with replacement and get the edge
            _replacementCam.RenderWithShader(_shader, "RenderType");
            Graphics.Blit(_replacementTexture, _edgeTex, PipelineMat, 1);
            // The replacement texture is finished once the edge blit is done. The edge texture
            // must live until OnPostRender, because shaders sample it as a global during this
            // camera's render.
            RenderTexture.ReleaseTemporary(_replacementTexture);

            Shader.SetGlobalTexture(ShaderProperties.CameraEdgeTexture, _edgeTex);
        }
        void ClearRT(RenderTexture tex)
        {
            // Restores the previous active target so the clear does not redirect later drawing.
            var rt = RenderTexture.active;
            RenderTexture.active = tex;
            GL.Clear(true, true, Color.clear);
            RenderTexture.active = rt;
        }
        void OnPostRender()
        {

            // Pairs with GetTemporary in OnPreRender, so one edge texture is held per rendered
            // frame.
            RenderTexture.ReleaseTemporary(_edgeTex);
        }

        #endregion

        #region TIME
        float _InfernoTime;
        void Update()
        {
            if (!ShouldUpdateShaders) { return; }
            // Accumulates only while playback runs outside cutscenes, so shader animation driven
            // by _InfernoTime freezes otherwise.
            _InfernoTime += Time.deltaTime;
            Shader.SetGlobalFloat(ShaderIDs.InfernoTime, _InfernoTime);
        }
        bool ShouldUpdateShaders
        {
            get
            {
                return !TimelineHandler.CutsceneMode && TimelineHandler.Instance.GetIsPlaying();
            }
        }
        #endregion
    }
}
