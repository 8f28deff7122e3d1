// Unity engine stand-in: UnityEngine.Camera (projections computed from its transform; Render clears its target and runs the image effects, no scene is drawn).
using System.Reflection;

namespace UnityEngine.Rendering
{
	public enum OpaqueSortMode
	{
		Default = 0,
		FrontToBack = 1
	}
}

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		// Normalized viewport rectangle; pixelRect is this scaled to the target.
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		// Set by the code; otherwise the pixel rectangle's width over height.
		float? m_Aspect;

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera camera = (Camera)o;
					if (camera.enabled && camera.gameObject.tag == "MainCamera")
						return camera;
				}
				return null;
			}
		}

		public RenderTexture targetTexture { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public Rendering.OpaqueSortMode opaqueSortMode { get; set; }

		float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight); }
			set { m_Rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get { return m_Aspect ?? (pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f); }
			set { m_Aspect = value; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (orthographic)
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
		}

		// Camera space looks down -z, as OpenGL's does.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 flip = Matrix4x4.identity;
				flip[2, 2] = -1f;
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		// No scene is drawn: the image is cleared to the background colour, then every enabled
		// OnRenderImage(RenderTexture, RenderTexture) of the camera's object runs in turn, the last one
		// writing to the target texture (null: the screen).
		public void Render()
		{
			MonoBehaviour[] behaviours = GetComponents<MonoBehaviour>();
			int effects = 0;
			foreach (MonoBehaviour b in behaviours)
				if (b.enabled && OnRenderImage(b) != null)
					effects++;
			RenderTexture image = effects > 0 ? RenderTexture.GetTemporary(pixelWidth, pixelHeight) : targetTexture;
			// The screen keeps no pixels.
			if (image == null)
				return;
			if (clearFlags == CameraClearFlags.Skybox || clearFlags == CameraClearFlags.SolidColor)
				image.Fill(backgroundColor);
			RenderTexture active = RenderTexture.active;
			foreach (MonoBehaviour b in behaviours)
			{
				MethodInfo method = b.enabled ? OnRenderImage(b) : null;
				if (method == null)
					continue;
				RenderTexture destination = --effects > 0 ? RenderTexture.GetTemporary(pixelWidth, pixelHeight) : targetTexture;
				Engine.Call(b, method, new object[] { image, destination });
				image = destination;
			}
			RenderTexture.active = active;
		}

		static MethodInfo OnRenderImage(MonoBehaviour b)
		{
			return Engine.FindMethod(b.GetType(), "OnRenderImage", 2);
		}

		// Shaders are not run: the image is made as Render makes it.
		public void RenderWithShader(Shader shader, string replacementTag)
		{
			Render();
		}

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
		}

		// A point in camera space (x right, y up, z forward along the view), from world space.
		Vector3 ToCamera(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		// Half the view's height at distance z (1 for z = 1 in perspective).
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : System.MathF.Tan(fieldOfView * 0.5f * System.MathF.PI / 180f) * z;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = ToCamera(position);
			float h = HalfHeight(c.z);
			return new Vector3(0.5f + 0.5f * c.x / (h * aspect), 0.5f + 0.5f * c.y / h, c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 c = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * c;
		}

		Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// From the near plane, away from the camera.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
