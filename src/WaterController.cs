/*
 * Animates a water surface and tells the player controller whether it is in the water: entering
 * passes this transform and leaving passes null. Each frame the main texture scrolls along v by
 * speed. If uvAnim is set, the mesh UVs are rebuilt as a wobbling 11-column grid.
 */
using UnityEngine;

public class WaterController : MonoBehaviour {

    Renderer _renderer;
    public float speed = 1;
    float offset;
    public Vector2 swimMovement;
    public bool uvAnim;

    void Start ()
    {
        _renderer = GetComponent<MeshRenderer>();
	}
	
	void Update ()
    {
        // Water surface
        if (speed != 0)
        {
            offset += speed * Time.deltaTime;
            _renderer.material.SetTextureOffset("_MainTex", new Vector2(0, offset));
        }

        // Water movement
        if (uvAnim)
        {
            byte cellCount = 11;
            float movementX = transform.localScale.x / cellCount;
            float movementZ = transform.localScale.z / cellCount;
            float moveIntens = 0.08f;
            Vector2[] vectors = GetComponent<MeshFilter>().mesh.uv;

            for (int i = 0; i < vectors.Length; i++)
            {
                // Vertex i gets column i % 11 and row i / 11, each shifted by up to 0.08 via sine
                // and cosine with a per-vertex phase, then scaled by local scale over 11; vertex
                // 12 is column 1, row 1.
                vectors[i] = new Vector2((((i % cellCount) + Mathf.Sin(Time.time + i * 2) * moveIntens) * movementX),
                                        ((Mathf.FloorToInt(i / cellCount) + Mathf.Cos(Time.time + i * 2) * moveIntens) * movementZ));
            }

            GetComponent<MeshFilter>().mesh.uv = vectors;
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<PlayerController>().SetWaterObject(transform);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<PlayerController>().SetWaterObject(null);
        }
    }
}
