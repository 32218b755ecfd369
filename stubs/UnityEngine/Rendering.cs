// Stand-in for the engine's renderer, cameras and physics (Camera, Mesh, MeshFilter, Renderer,
// Material, Texture, GUIText, MeshCollider, Physics). Nothing is drawn: meshes and materials hold
// their data, cameras project with the engine's maths, and Physics.Raycast hits MeshColliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool isOrthoGraphic;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main {
			get {
				foreach (GameObject go in GameObject.all)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null)
						return go.GetComponent<Camera>();
				return null;
			}
		}

		public Rect pixelRect {
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		float aspect { get { Rect p = pixelRect; return p.width / p.height; } }

		/// <summary>Half the view's height at distance d from the camera.</summary>
		float HalfHeight(float d) { return isOrthoGraphic ? orthographicSize : d * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float h = HalfHeight(local.z);
			return new Vector3(0.5f + local.x / (2f * h * aspect), 0.5f + local.y / (2f * h), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 viewport)
		{
			float h = HalfHeight(viewport.z);
			Vector3 local = new Vector3((viewport.x - 0.5f) * 2f * h * aspect, (viewport.y - 0.5f) * 2f * h, viewport.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			return ViewportToWorldPoint(ScreenToViewport(screen));
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 v = WorldToViewportPoint(world);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		Vector3 ScreenToViewport(Vector3 screen)
		{
			Rect p = pixelRect;
			return new Vector3((screen.x - p.x) / p.width, (screen.y - p.y) / p.height, screen.z);
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 v = ScreenToViewport(screen);
			v.z = nearClipPlane;
			Vector3 near = ViewportToWorldPoint(v);
			if (isOrthoGraphic)
				return new Ray(near, transform.rotation * Vector3.forward);
			return new Ray(near, near - transform.position);
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture {}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = new Color(1, 1, 1);
		public int renderQueue;

		public Material() {}

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			color = source.color;
			renderQueue = source.renderQueue;
		}
	}

	public class Mesh : Object
	{
		/// <summary>
		/// The arrays are plain fields, so writing into vertices changes the mesh, and any
		/// MeshFilter.mesh copy that shares the array. Unity's getters return copies instead.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public void Clear() { Clear(true); }

		public void Clear(bool keepVertexLayout)
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		public void Optimize() {}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		private bool instanced;

		/// <summary>The filter's own copy of its shared mesh, made on first use.</summary>
		public Mesh mesh {
			get {
				if (!instanced) {
					Mesh m = new Mesh();
					if (sharedMesh != null) {
						m.vertices = sharedMesh.vertices;
						m.normals = sharedMesh.normals;
						m.uv = sharedMesh.uv;
						m.triangles = sharedMesh.triangles;
					}
					sharedMesh = m;
					instanced = true;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; instanced = true; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material sharedMaterial;
		private bool instanced;

		/// <summary>The renderer's own copy of its shared material, made on first use.</summary>
		public Material material {
			get {
				if (!instanced && sharedMaterial != null) {
					sharedMaterial = new Material(sharedMaterial);
					instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer {}

	public class GUIText : Behaviour
	{
		public Material material = new Material();
	}

	public class MeshCollider : Component
	{
		public Mesh sharedMesh;
	}

	public struct RaycastHit
	{
		public Transform transform;
		public int triangleIndex;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>The nearest triangle of an active MeshCollider that the ray crosses.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			hit.distance = float.MaxValue;
			foreach (GameObject go in GameObject.all.ToArray()) {
				MeshCollider mc = go.GetComponent<MeshCollider>();
				if (mc == null || mc.sharedMesh == null || !go.activeInHierarchy)
					continue;
				Vector3[] v = mc.sharedMesh.vertices;
				int[] t = mc.sharedMesh.triangles;
				Transform tr = go.transform;
				for (int i = 0; i + 2 < t.Length; i += 3) {
					float d;
					// Vertices are placed with position and rotation only, and a triangle is hit
					// from either side. Unity applies the collider's scale and by default ignores
					// back faces.
					if (Intersect(ray, tr.position + tr.rotation * v[t[i]], tr.position + tr.rotation * v[t[i + 1]], tr.position + tr.rotation * v[t[i + 2]], out d) && d < hit.distance) {
						hit.distance = d;
						hit.transform = tr;
						hit.triangleIndex = i / 3;
					}
				}
			}
			return hit.transform != null;
		}

		static bool Intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float distance)
		{
			distance = 0f;
			Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1e-9f)
				return false;
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot(s, p) / det;
			if (u < 0f || u > 1f)
				return false;
			Vector3 q = Vector3.Cross(s, e1);
			float w = Vector3.Dot(ray.direction, q) / det;
			if (w < 0f || u + w > 1f)
				return false;
			distance = Vector3.Dot(e2, q) / det;
			return distance >= 0f;
		}
	}
}
