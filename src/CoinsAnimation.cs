/*
 * Spins every child coin about the world y axis, each from its own random start angle so the coins
 * turn out of step.
 */
using UnityEngine;

public class CoinsAnimation : MonoBehaviour {

    private int[] angles;
    public Mesh coinMesh;

	void Start ()
    {
        angles = new int[transform.childCount];

        for (byte i = 0; i < transform.childCount; i++)
        {
            angles[i] = Random.Range(0, 180);
        }
    }
	
	void Update ()
     {
        // Rounded to whole degrees per frame: at 60 fps, 160 × 0.0167 ≈ 2.67, which rounds to 3.
        int realSpeed = Mathf.RoundToInt(160 * Time.deltaTime);
     
        for (byte i = 0; i < transform.childCount; i++)
        {
            angles[i] += realSpeed;
            
            if (angles[i] > 360)
                { angles[i] = 0; }

            transform.GetChild(i).rotation = Quaternion.Euler(0, angles[i], 0);
        }
	}
}
