// Stand-in for Unity's Camera (UnityEngine.Camera): projection, screen conversions, Camera.main and the per-frame render pass.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> enabledCameras = new List<Camera>();
        private static readonly HashSet<Renderer> visibleRenderers = new HashSet<Renderer>();

        private float fieldOfViewValue = 60f;
        private float nearClip = 0.3f;
        private float farClip = 1000f;
        private float depthValue;
        private Rect rectValue = new Rect(0f, 0f, 1f, 1f);
        private CameraClearFlags clearFlagsValue = CameraClearFlags.Skybox;
        private Color backgroundColorValue = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        private int cullingMaskValue = -1;
        private RenderTexture targetTextureValue;
        [NonSerialized] private float? customAspect;
        [NonSerialized] private Matrix4x4? customProjection;
        [NonSerialized] private RenderTexture sourceImage;
        [NonSerialized] private RenderTexture screenImage;

        static Camera()
        {
            Engine.Rendering += RenderAll;
            Engine.Resetting += () =>
            {
                enabledCameras.Clear();
                visibleRenderers.Clear();
            };
        }

        /// <summary>The first enabled camera tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        /// <summary>The enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get { return enabledCameras.Where(c => c != null && c.isActiveAndEnabled).ToArray(); }
        }

        public float fieldOfView
        {
            get { return fieldOfViewValue; }
            set { fieldOfViewValue = value; }
        }

        public float nearClipPlane
        {
            get { return nearClip; }
            set { nearClip = value; }
        }

        public float farClipPlane
        {
            get { return farClip; }
            set { farClip = value; }
        }

        public float depth
        {
            get { return depthValue; }
            set { depthValue = value; }
        }

        /// <summary>The viewport rect, normalized to the screen or target texture.</summary>
        public Rect rect
        {
            get { return rectValue; }
            set { rectValue = value; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTextureValue != null ? targetTextureValue.width : Screen.width;
                float h = targetTextureValue != null ? targetTextureValue.height : Screen.height;
                float xMin = Mathf.Clamp01(rectValue.xMin), xMax = Mathf.Clamp01(rectValue.xMax);
                float yMin = Mathf.Clamp01(rectValue.yMin), yMax = Mathf.Clamp01(rectValue.yMax);
                return new Rect(xMin * w, yMin * h, Mathf.Max(0f, xMax - xMin) * w, Mathf.Max(0f, yMax - yMin) * h);
            }
        }

        public CameraClearFlags clearFlags
        {
            get { return clearFlagsValue; }
            set { clearFlagsValue = value; }
        }

        public Color backgroundColor
        {
            get { return backgroundColorValue; }
            set { backgroundColorValue = value; }
        }

        public int cullingMask
        {
            get { return cullingMaskValue; }
            set { cullingMaskValue = value; }
        }

        public RenderTexture targetTexture
        {
            get { return targetTextureValue; }
            set { targetTextureValue = value; }
        }

        /// <summary>Width over height of the pixel rect, unless set; ResetAspect goes back to that.</summary>
        public float aspect
        {
            get
            {
                if (customAspect.HasValue)
                {
                    return customAspect.Value;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { customAspect = value; }
        }

        /// <summary>Perspective from fieldOfView, aspect and the clip planes, unless set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get { return customProjection ?? Matrix4x4.Perspective(fieldOfViewValue, aspect, nearClip, farClip); }
            set { customProjection = value; }
        }

        public void ResetAspect()
        {
            customAspect = null;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector4 clip = projectionMatrix * new Vector4(local.x, local.y, -local.z, 1f);
            return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        /// <summary>The ray from the near plane through the screen point (pixels, origin bottom-left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect r = pixelRect;
            Matrix4x4 p = projectionMatrix;
            float ndcX = (position.x - r.x) / r.width * 2f - 1f;
            float ndcY = (position.y - r.y) / r.height * 2f - 1f;
            var local = new Vector3((ndcX + p.m02) / p.m00, (ndcY + p.m12) / p.m11, 1f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * nearClip), rotation * local);
        }

        private void OnEnable()
        {
            if (!enabledCameras.Contains(this))
            {
                enabledCameras.Add(this);
            }
        }

        private void OnDisable()
        {
            enabledCameras.Remove(this);
        }

        /// <summary>
        /// Visibility is decided by where the renderer's transform position falls against the
        /// viewport and clip range. Unity culls by the renderer's bounds instead, so a large object
        /// whose pivot is off screen counts as not visible in this stub.
        /// </summary>
        private bool Sees(Renderer renderer)
        {
            if ((cullingMaskValue & (1 << renderer.gameObject.layer)) == 0)
            {
                return false;
            }
            Vector3 v = WorldToViewportPoint(renderer.transform.position);
            return v.z >= nearClip && v.z <= farClip && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }

        // The render pass, after LateUpdate: cameras by depth mark the renderers in their view visible, then get
        // OnPreRender, OnPostRender and OnRenderImage(source, destination), in Unity's order.
        private static void RenderAll()
        {
            foreach (Renderer r in visibleRenderers)
            {
                r.visible = false;
            }
            visibleRenderers.Clear();
            Renderer[] renderers = Object.FindObjectsOfType<Renderer>().Where(r => r.enabled).ToArray();
            // No OnPreCull is sent in this stub. Unity sends it to each camera before that camera
            // culls.
            foreach (Camera cam in allCameras.OrderBy(c => c.depth))
            {
                if (cam == null || !cam.isActiveAndEnabled)
                {
                    continue;
                }
                foreach (Renderer r in renderers)
                {
                    if (!r.visible && cam.Sees(r))
                    {
                        r.visible = true;
                        visibleRenderers.Add(r);
                    }
                }
                GameObject go = cam.gameObject;
                Engine.CallOnEnabled(go, "OnPreRender");
                Engine.CallOnEnabled(go, "OnPostRender");
                if (cam != null && cam.isActiveAndEnabled)
                {
                    Rect pixels = cam.pixelRect;
                    // Nothing is rendered into sourceImage in this stub, so OnRenderImage receives
                    // a texture without the camera's view. Unity passes in the image the camera
                    // has just rendered.
                    cam.sourceImage = Reuse(cam.sourceImage, (int)pixels.width, (int)pixels.height);
                    RenderTexture destination = cam.targetTextureValue;
                    if (destination == null)
                    {
                        destination = cam.screenImage = Reuse(cam.screenImage, Screen.width, Screen.height);
                    }
                    Engine.CallOnEnabled(go, "OnRenderImage", cam.sourceImage, destination);
                }
            }
        }

        private static RenderTexture Reuse(RenderTexture texture, int width, int height)
        {
            if (texture != null && texture.width == width && texture.height == height)
            {
                return texture;
            }
            return new RenderTexture(width, height, 24);
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }
}
