/*
 * Sinks a door into the ground once the player touches it holding at least doorCondition coins,
 * and records that in PlayerPrefs so the door opens again on later loads. Child 0 is the door and
 * child 2 its text display. OpenDoor sets the flag that Update reads for three seconds, then
 * destroys the door and this component. While the door is still closed, Start empties the cages
 * under the object named Cages.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class CoinDoor : MonoBehaviour {

    [HideInInspector]
    public TextMesh doorDisplay;

    [HideInInspector]
    public byte doorCondition = 80;
    Transform door;

    bool doorIsOpening;

	void Start ()
    {
        doorDisplay = transform.GetChild(2).GetComponent<TextMesh>();
        door = transform.GetChild(0);

        if (PlayerPrefs.GetInt(GetPrefName()) == 1)
        {
            StartCoroutine("OpenDoor");
        }
        else
        {
            Transform bearCages = GameObject.Find("Cages").transform;
            
            for (int i = 1; i < bearCages.childCount; i++)   // Skip dragon egg
            {
                if (bearCages.GetChild(i).CompareTag("Cage"))
                {
                    bearCages.GetChild(i).GetComponent<BearCage>().emptyCage = true;
                    bearCages.GetChild(i).GetChild(1).gameObject.SetActive(false);
                }
                else    // Coins
                {
                    bearCages.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
	}
	
	void Update ()
    {
        if (doorIsOpening)
        {
            // At 2 units per second the door drops about 6 units during OpenDoor's three seconds.
            door.position += Vector3.down * Time.deltaTime * 2f;
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && GameManager.coinCount >= doorCondition)
        {
            StartCoroutine("OpenDoor");
            PlayerPrefs.SetInt(GetPrefName(), 1);
        }
    }

    string GetPrefName()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        // The key is CoinDoor plus the last character of the active scene name, so a scene ending
        // in 3 gives CoinDoor3.
        return "CoinDoor" + sceneName[sceneName.Length - 1];
    }

    IEnumerator OpenDoor()
    {
        doorIsOpening = true;
        Destroy(doorDisplay.gameObject);
        yield return new WaitForSeconds(3f);

        doorIsOpening = false;
        Destroy(door.gameObject);
        Destroy(this);
    }
}
