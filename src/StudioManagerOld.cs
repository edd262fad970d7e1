/*
 * Hat picker that cycles a byte cosmeticId through 0, meaning no hat, and 1 to N, where id k uses
 * entry k-1 of the mesh, material, name and price arrays. DisplayCosmetic shows the current id as
 * locked, unlockable, equippable or equipped. Equip buys a locked hat with coins and then saves it
 * as the equipped one, and Camera.main orbits the point (0, 1, 0) while the player drags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StudioManagerOld : MonoBehaviour
{
	public byte cosmeticId;
	public GameObject cosmeticDisplay;
	public Text nameDisplay;
	public Text equipDisplay;
	public Text moneyDisplay;

	public Mesh[] cosmeticMeshes;
	public Material[] cosmeticMaterials;
	public string[] cosmeticNames;

	public int[] prices;

	int money;

	Vector2 cameraAngle = new Vector2(200, -12);

	void Start()
	{
		cosmeticId = (byte)PlayerPrefs.GetInt("cosmetic");
		DisplayCosmetic(cosmeticId);
		money = PlayerPrefs.GetInt("money");
		moneyDisplay.text = "x" + money;
	}

	void Update()
	{
		if (TouchButton.cameraDrag != Vector2.zero)
		{
			cameraAngle += TouchButton.cameraDrag;
			cameraAngle.y = Mathf.Clamp(cameraAngle.y, -60, 15);

			// The camera faces yaw x and pitch -y, is placed at (0, 1, 0) and then moved 3 units
			// back along its own view axis, so it always looks at that point from a distance of 3.
			Camera.main.transform.eulerAngles = new Vector3(-cameraAngle.y, cameraAngle.x, 0);
			Camera.main.transform.position = Vector3.up;
			Camera.main.transform.Translate(Vector3.back * 3);
		}
	}

	void DisplayCosmetic(byte id)
	{
		cosmeticDisplay.SetActive(id != 0);
		if (id != 0)
		{
			cosmeticDisplay.GetComponent<MeshFilter>().mesh = cosmeticMeshes[id - 1];
			cosmeticDisplay.GetComponent<MeshRenderer>().material = cosmeticMaterials[id - 1];
			nameDisplay.text = cosmeticNames[id - 1];

			if (PlayerPrefs.GetInt("unlockCosmetic" + id, 0) == 0)
			{
				equipDisplay.text = "Unlock\n" + prices[id - 1] + "x";
				equipDisplay.transform.GetChild(0).gameObject.SetActive(true);
				nameDisplay.color = Color.red;

				// Equip deducts the price without checking money, so this button state is what
				// limits purchases to hats the player can afford.
				if (money < prices[id - 1])
				{
					equipDisplay.color = Color.red;
					equipDisplay.transform.parent.GetComponent<Button>().interactable = false;
				}
				else
				{
					equipDisplay.color = Color.white;
					equipDisplay.transform.parent.GetComponent<Button>().interactable = true;
				}
			}
			else
			{
				equipDisplay.text = "Equip";
				equipDisplay.transform.GetChild(0).gameObject.SetActive(false);
				equipDisplay.color = Color.white;
				equipDisplay.transform.parent.GetComponent<Button>().interactable = true;
				nameDisplay.color = Color.black;
			}

			// When the saved equipped id matches cosmeticId, this overrides the locked or unlocked
			// labels set above.
			if (PlayerPrefs.GetInt("cosmetic") == cosmeticId)
			{
				equipDisplay.text = "Equiped";
				equipDisplay.transform.GetChild(0).gameObject.SetActive(false);
				equipDisplay.color = Color.white;
				equipDisplay.transform.parent.GetComponent<Button>().interactable = true;
				nameDisplay.color = Color.blue;
			}
		}
		else
		{
			nameDisplay.text = "No hat";
			equipDisplay.text = "Remove hat";
			equipDisplay.transform.GetChild(0).gameObject.SetActive(false);
			equipDisplay.color = Color.white;
			equipDisplay.transform.parent.GetComponent<Button>().interactable = true;

			nameDisplay.color = Color.black;
			if (PlayerPrefs.GetInt("cosmetic") == 0)
			{
				nameDisplay.color = Color.blue;
			}
			else
			{
				nameDisplay.color = Color.black;
			}
		}

	}

	public void Next()
	{
		cosmeticId++;
		// With 3 meshes, Next from 3 gives 4, which wraps to 0, meaning no hat.
		if (cosmeticId > cosmeticMeshes.Length)
		{
			cosmeticId = 0;
		}
		DisplayCosmetic(cosmeticId);
	}

	public void Previous()
	{
		cosmeticId--;
		// Byte arithmetic makes 0 - 1 wrap to 255, which here means going from no hat to the last
		// hat, id N.
		if (cosmeticId == 255)
		{
			cosmeticId = (byte)cosmeticMeshes.Length;
		}
		DisplayCosmetic(cosmeticId);
	}

	public void Exit()
	{
		SceneManager.LoadScene("hub");
	}

	public void Equip()
	{
		if (cosmeticId != 0)
		{
			if (PlayerPrefs.GetInt("unlockCosmetic" + cosmeticId, 0) == 0)
			{
				money -= prices[cosmeticId - 1];
				PlayerPrefs.SetInt("money", money);
				moneyDisplay.text = "x" + money;

				PlayerPrefs.SetInt("unlockCosmetic" + cosmeticId, 1);
			}
		}

		// Id 0 saves "no hat" without any purchase.
		PlayerPrefs.SetInt("cosmetic", cosmeticId);
		DisplayCosmetic(cosmeticId);
	}
}
