// Stand-in for the Unity engine's rendering and physics components and assets: Camera, Renderer, Material, Sprite, Rigidbody... (UnityEngine).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public TransparencySortMode transparencySortMode;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// The screen maps linearly onto the camera's view (orthographicSize high) around its position; z is the depth.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// Every camera is treated as orthographic here, while Unity uses the perspective
			// projection for a camera that is not orthographic.
			float h = orthographicSize, w = h * aspect;
			return transform.position + transform.right * ((p.x / Screen.width - 0.5f) * 2f * w)
				+ transform.up * ((p.y / Screen.height - 0.5f) * 2f * h) + transform.forward * p.z;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[1];
		bool instanced;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}
		// Like the engine, the first use gives this renderer its own copies of the materials.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < sharedMaterials.Length; i++)
						sharedMaterials[i] = sharedMaterials[i] == null ? new Material("Default-Material") : new Material(sharedMaterials[i]);
					instanced = true;
				}
				return (Material[])sharedMaterials.Clone();
			}
			set { sharedMaterials = value; instanced = true; }
		}
		public Material material
		{
			get { Material[] all = materials; return all.Length > 0 ? all[0] : null; }
			set { sharedMaterial = value; instanced = true; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		[SerializeField] bool playing = true;

		public bool isPlaying { get { return playing && gameObject.activeInHierarchy; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class Shader : Object
	{
		static Dictionary<string, int> ids = new Dictionary<string, int>();

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
			return id;
		}
	}

	public class Material : Object
	{
		Dictionary<int, object> properties = new Dictionary<int, object>();
		public string[] shaderKeywords = new string[0];

		Material() { }
		internal Material(string name) { this.name = name; }
		public Material(Material source)
		{
			name = source.name;
			shaderKeywords = (string[])source.shaderKeywords.Clone();
			properties = new Dictionary<int, object>(source.properties);
		}

		object Get(int id, object fallback)
		{
			object v;
			return properties.TryGetValue(id, out v) ? v : fallback;
		}

		public Color color { get { return (Color)Get(Shader.PropertyToID("_Color"), Color.white); } set { properties[Shader.PropertyToID("_Color")] = value; } }
		/// <summary>
		/// An unset property gives 0 here because no shader supplies defaults; in Unity the
		/// material's shader gives the default value.
		/// </summary>
		public float GetFloat(int id) { return (float)Get(id, 0f); }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public void SetFloat(int id, float value) { properties[id] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetTexture(int id, Texture value) { properties[id] = value; }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public Vector2 GetTextureOffset(string name) { return (Vector2)Get(Shader.PropertyToID(name + "_ST"), Vector2.zero); }
		public void SetTextureOffset(string name, Vector2 value) { properties[Shader.PropertyToID(name + "_ST")] = value; }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }

		// A placeholder sprite, sized by the PNG file's header when there is one.
		internal Sprite(string name, string pngPath)
		{
			int w = 100, h = 100;
			if (pngPath != null)
			{
				byte[] png = File.ReadAllBytes(pngPath);
				if (png.Length >= 24)
				{
					w = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16));
					h = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
				}
			}
			this.name = name;
			texture = new Texture2D(w, h);
			texture.name = name;
			rect = new Rect(0f, 0f, w, h);
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Only constraints are kept; none of Unity's velocity, mass or force members exist on this
		/// class.
		/// </summary>
		public RigidbodyConstraints constraints;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Collision
	{
		public Collision(Collider collider) { this.collider = collider; }

		public Collider collider { get; private set; }
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Animator : Behaviour
	{
		// The last trigger set and not reset (a stand-in's record of what would play).
		public string lastTrigger;

		public void SetTrigger(string name) { lastTrigger = name; }
		public void ResetTrigger(string name) { if (lastTrigger == name) lastTrigger = null; }
	}

	public class GUIContent { }
}
