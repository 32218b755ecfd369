/*
 * Builds a flat width-by-height quad centred on the object when the component starts, and then,
 * while billboarding is on, turns the object each frame to face the same way the main camera
 * faces.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {
    public float width = 1.0f;
    public float height = 1.0f;
    public bool billboarding = true;
    void Start() {
        var filter = GetComponent<MeshFilter>();
        var mesh = new Mesh();
        filter.mesh = mesh;
        mesh.vertices = new Vector3[] {
            new Vector3(-width/2, -height/2, 0),
            new Vector3( width/2, -height/2, 0),
            new Vector3(-width/2,  height/2, 0),
            new Vector3( width/2,  height/2, 0) };
        // The two triangles share the diagonal from vertex 2 to vertex 1, and together they cover
        // the whole quad.
        mesh.triangles = new int[] {
            0, 2, 1, 
            2, 3, 1 };
        mesh.normals = new Vector3[] {
            Vector3.back, Vector3.back, Vector3.back, Vector3.back };
        mesh.uv = new Vector2[] {
            new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        mesh.Optimize();
    }

    void Update() {
        if (billboarding) {
            // The target is one unit along the camera's forward, so the quad is set parallel to
            // the view rather than aimed at the camera's position; passing the camera's up stops
            // it from rolling.
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
                Camera.main.transform.rotation * Vector3.up);
        }
    }
}
