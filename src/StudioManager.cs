/*
 * Runs the in-world cosmetics studio. Entering its trigger parks the player, hides the player UI
 * and opens the studio UI, while Update orbits Camera.main around the studio from touch drags.
 * InitUI builds a grid of item buttons for each tab once, and the buttons of unlocked items call
 * SetCosmetic, which saves the choice under the key for currentTab. OpenCase spends 75 coins on a
 * spinning roll in CaseOpening that unlocks the winning item or pays coins for a duplicate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StudioManager : MonoBehaviour
{
	public Text moneyDisplay;
	int money;

	GameObject studioUICamera;
	GameObject studioUI;

	/// <summary>
	/// Set after the first InitUI, so buttons and listeners are created only once per instance.
	/// </summary>
	bool initUI;

	public Color[] rarityColors;
	public Mesh head, body, shicka;

	Vector2 cameraAngle = new Vector2(200, -12);

	/// <summary>
	/// Tab index from 0 to 3, used both as a Cosmetic.CosmeticType value and as an index into the
	/// save keys in SetCosmetic.
	/// </summary>
	int currentTab;

	void Start()
	{
		studioUI = GameObject.Find("Studio UI");
		studioUICamera = GameObject.Find("Studio UI Camera");
		studioUI.SetActive(false);
		studioUICamera.SetActive(false);
	}

	void Update()
	{
		if (!isRunning) return;

		if (TouchButton.cameraDrag != Vector2.zero)
		{
			cameraAngle += TouchButton.cameraDrag;
			// Pitch is held between -60 and 10 degrees, while yaw is unbounded.
			cameraAngle.y = Mathf.Clamp(cameraAngle.y, -60, 10);
		}

		// The target sits 3 units from the studio along the rotated forward axis. Lerping with
		// deltaTime * 4 eases the camera toward it, and LookAt keeps it aimed at the center.
		Vector3 pos = transform.position + Quaternion.Euler(cameraAngle.y, cameraAngle.x, 0) * Vector3.forward * 3;
		Camera.main.transform.position = Vector3.Lerp(
			Camera.main.transform.position,
			pos,
			Time.deltaTime * 4
		);
		Camera.main.transform.LookAt(transform.position);
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			PlayerController.playerT.position = transform.position;
			PlayerController.playerT.rotation = transform.rotation * Quaternion.Euler(0, 180, 0);
			PlayerController.playerT.GetComponent<PlayerController>().StopVelocity();

			GameManager.instance.playerUI.SetActive(false);
			Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Wait;

			cameraAngle = new Vector2(200, -12);

			studioUI.SetActive(true);
			studioUICamera.SetActive(true);

			// Money is reloaded from PlayerPrefs on each entry.
			money = PlayerPrefs.GetInt("money");
			moneyDisplay.text = "x" + money;

			InitUI();
			isRunning = true;
		}
	}

	public void Exit()
	{
		GameManager.instance.playerUI.SetActive(true);
		Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;

		studioUI.SetActive(false);
		studioUICamera.SetActive(false);

		isRunning = false;
	}

	void InitUI()
	{
		if (initUI) return;
		initUI = true;

		Transform tabParent = studioUI.transform.Find("Main/Panel/Viewport");

		// Each Viewport child is one tab, and its first child is the template button, which stays
		// as the "nothing" choice.
		for(int tab = 0; tab < 4; tab++)
		{
			GameObject prefab = tabParent.GetChild(tab).GetChild(0).gameObject;

			// nth starts at 1 so that grid slot 0 is left for the template. Slots fill three per
			// row, 140 apart: nth 1 gives (0, -60), nth 2 gives (140, -60), and nth 3 wraps to
			// (-140, -200).
			int nth = 1;
			for (int i = 0; i < CosmeticsManager.cosmeticList.Length; i++)
			{
				if ((int)CosmeticsManager.cosmeticList[i].type != tab) continue;

				GameObject b = Object.Instantiate(prefab, tabParent.GetChild(tab));
				b.GetComponent<RectTransform>().anchoredPosition = new Vector2(-140 + 140 * (nth % 3), -60 - nth / 3 * 140);
				// Naming the button by its cosmeticList index lets CaseOpening find it again after
				// a win.
				b.name = i.ToString();
				SetItemDisplay(b.transform, i);


				// Only unlocked items lose the lock overlay (child 2) and get a click listener, so
				// locked ones stay inert.
				if (PlayerPrefs.GetInt("unlockCosmetic" + CosmeticsManager.cosmeticList[i].unlockId) == 1)
				{
					b.transform.GetChild(2).gameObject.SetActive(false);

					// Copying i into id binds each lambda to its own index rather than to the
					// shared loop variable.
					int id = i;
					b.GetComponent<Button>().onClick.AddListener(() => SetCosmetic(id));
				}

				nth++;
			}

			// Set Nothing button
			prefab.transform.GetChild(1).gameObject.SetActive(false);
			prefab.GetComponent<Button>().onClick.AddListener(() => SetCosmetic(-1));
			prefab.transform.GetChild(2).gameObject.SetActive(false);
		}



		Transform ui = GameObject.Find("Studio UI/Case Opening/Items").transform;
		GameObject prefabItem = ui.GetChild(0).gameObject;
		// Adds six clones beside the template, 220 apart, to form the strip for the roll. Here i
		// is only a placeholder item until CaseOpening replaces it.
		for(int i = 1; i < 7; i++)
		{
			// Instantiate items for case UI
			GameObject b = Object.Instantiate(prefabItem, ui);
			b.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100 + i * 220, 0);
			SetItemDisplay(b.transform, i);
		}

		GameObject.Find("Studio UI/Case Opening").SetActive(false);

		GameObject.Find("Studio UI/Main/Open Case").GetComponent<Button>().interactable = (money >= 75);
	}


	public void SetCosmetic(int id)
	{
		// -1 means nothing and is stored as unlock id 0.
		int unlockId = id == -1 ? 0 : CosmeticsManager.cosmeticList[id].unlockId;

		string[] type = new string[] { "cosmeticHead", "cosmeticBody", "cosmeticSkin", "cosmeticShicka" };
		PlayerPrefs.SetInt(type[currentTab], unlockId);

		PlayerController.playerT.GetComponent<PlayerController>().DisplayCosmetic(unlockId, (Cosmetic.CosmeticType)currentTab);
	}




	public void OpenCase()
	{
		// 75 coins is the price of a roll, and the amount is deducted after the roll in
		// CaseOpening.
		if (money >= 75)
		{
			GameObject.Find("Studio UI/Main").SetActive(false);
			studioUI.transform.Find("Case Opening").gameObject.SetActive(true);

			StartCoroutine(CaseOpening());
		}
	}

	IEnumerator CaseOpening()
	{
		Transform caseUi = GameObject.Find("Studio UI/Case Opening/Items").transform;
		for (int i = 0; i < caseUi.childCount; i++)
		{
			int item = CosmeticsManager.GetRandomID();
			caseUi.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(-100 + i * 220, 0);
			SetItemDisplay(caseUi.GetChild(i), item);
		}

		// Random.Range with int arguments excludes 300, so the starting speed factor is 2.50 to
		// 2.99.
		float inertia = Random.Range(250, 300) / 100f;

		while (inertia > 0)
		{
			for (int i = 0; i < caseUi.childCount; i++)
			{
				caseUi.GetChild(i).GetComponent<RectTransform>().anchoredPosition += new Vector2(Time.deltaTime * inertia * 1280, 0);

				// An item past x 1440 wraps 1540 to the left with a new random item, so 1450
				// becomes -90 and the strip looks endless.
				if (caseUi.GetChild(i).GetComponent<RectTransform>().anchoredPosition.x > 1440)
				{
					int item = CosmeticsManager.GetRandomID();
					caseUi.GetChild(i).GetComponent<RectTransform>().anchoredPosition += new Vector2(-1540, 0);
					SetItemDisplay(caseUi.GetChild(i), item);
					caseUi.GetChild(i).name = item.ToString();
				}
			}

			// Easing toward -0.1 rather than 0 lets inertia drop below zero, which ends the loop.
			inertia = Mathf.Lerp(inertia, -.1f, Time.deltaTime * .5f);

			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(1);
		int newItem = 0;
		float maxDistance = 2000;

		for (int i = 0; i < caseUi.childCount; i++)
		{
			// The winner is the item nearest x 645. The starting 2000 is larger than any distance
			// the strip can reach.
			float distance = Mathf.Abs(645 - caseUi.GetChild(i).GetComponent<RectTransform>().anchoredPosition.x);

			if (distance < maxDistance)
			{
				newItem = int.Parse(caseUi.GetChild(i).name);
				maxDistance = distance;
			}
		}

		GameObject.Find("Studio UI/Case Opening/Win").SetActive(true);
		SetItemDisplay(GameObject.Find("Studio UI/Case Opening/Win/Item").transform, newItem);
		if (PlayerPrefs.GetInt("unlockCosmetic" + CosmeticsManager.cosmeticList[newItem].unlockId, 0) == 0)
		{
			GameObject.Find("Studio UI/Case Opening/Win/Text").GetComponent<Text>().text = "You won a new item :\n" + CosmeticsManager.cosmeticList[newItem].name;
			PlayerPrefs.SetInt("unlockCosmetic" + CosmeticsManager.cosmeticList[newItem].unlockId, 1);
		}
		else
		{
			// The duplicate payout is indexed by rarity: 25, 100 or 250 coins. With 100 coins and
			// a duplicate of rarity 1, money ends at 100 + 100 - 75 = 125.
			int[] rewardArr = { 25, 100, 250 };
			GameObject.Find("Studio UI/Case Opening/Win/Text").GetComponent<Text>().text = "You already have a \n" + CosmeticsManager.cosmeticList[newItem].name + " !\nYou won " + rewardArr[(int)CosmeticsManager.cosmeticList[newItem].rarity] + " coins instead";
			money += rewardArr[(int)CosmeticsManager.cosmeticList[newItem].rarity];
		}


		money -= 75;
		PlayerPrefs.SetInt("money", money);
		moneyDisplay.text = "x" + money;
		GameObject.Find("GameManager/Canvas/Player UI/Coins UI/Text").GetComponent<Text>().text = "x" + money;

		// Finds the button InitUI named after this index, on the tab for the item's type, and
		// makes it selectable.
		Transform itemButton = studioUI.transform.Find("Main/Panel/Viewport").GetChild((int)CosmeticsManager.cosmeticList[newItem].type).Find(newItem.ToString());
		itemButton.transform.GetChild(2).gameObject.SetActive(false);
		itemButton.GetComponent<Button>().onClick.AddListener(() => SetCosmetic(newItem));
	}


	public void CloseWinTab()
	{
		GameObject.Find("Studio UI/Case Opening/Win").SetActive(false);
		GameObject.Find("Studio UI/Case Opening").SetActive(false);
		studioUI.transform.Find("Main").gameObject.SetActive(true);

		GameObject.Find("Studio UI/Main/Open Case").GetComponent<Button>().interactable = (money >= 75);
	}




	public void SwitchTab(int tab)
	{
		currentTab = tab;
		Transform tabParent = studioUI.transform.Find("Main/Panel/Viewport");
		Transform tabsParent = studioUI.transform.Find("Main/Panel/Tab Selection");
		for (int i = 0; i < 4; i++)
		{
			tabParent.GetChild(i).gameObject.SetActive(i == tab);
			tabsParent.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, i == tab ? 0 : 10);
		}
	}

	void SetItemDisplay(Transform itemHolder, int cosmetic)
	{
		itemHolder.GetComponent<Image>().color = rarityColors[(int)CosmeticsManager.cosmeticList[cosmetic].rarity];

		// Rotation and scale are reset on each call, so the extra turn and scale in the Shicka
		// case do not build up when a holder is reused.
		itemHolder.GetChild(0).eulerAngles = new Vector3(10, -160, 2);

		float size = itemHolder.GetComponent<RectTransform>().sizeDelta.x;
		itemHolder.GetChild(0).localScale = Vector3.one * size;

		itemHolder.GetChild(0).gameObject.SetActive(!CosmeticsManager.cosmeticList[cosmetic].hideBody);

		switch (CosmeticsManager.cosmeticList[cosmetic].type)
		{
			case Cosmetic.CosmeticType.Hat:
				itemHolder.GetChild(0).GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
				itemHolder.GetChild(0).GetComponent<MeshFilter>().mesh = head;

				itemHolder.GetChild(1).gameObject.SetActive(true);
				itemHolder.GetChild(1).GetComponent<MeshFilter>().mesh = CosmeticsManager.cosmeticList[cosmetic].model;
				itemHolder.GetChild(1).GetComponent<MeshRenderer>().material = CosmeticsManager.cosmeticList[cosmetic].material;
				break;

			case Cosmetic.CosmeticType.Body:

				itemHolder.GetChild(1).gameObject.SetActive(true);

				itemHolder.GetChild(0).GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
				itemHolder.GetChild(0).GetComponent<MeshFilter>().mesh = body;

				itemHolder.GetChild(1).GetComponent<MeshFilter>().mesh = CosmeticsManager.cosmeticList[cosmetic].model;
				itemHolder.GetChild(1).GetComponent<MeshRenderer>().material = CosmeticsManager.cosmeticList[cosmetic].material;
				break;

			case Cosmetic.CosmeticType.Skin:
				itemHolder.GetChild(1).gameObject.SetActive(false);

				itemHolder.GetChild(0).GetComponent<MeshRenderer>().material = CosmeticsManager.cosmeticList[cosmetic].material;
				itemHolder.GetChild(0).GetComponent<MeshFilter>().mesh = head;
				break;

			case Cosmetic.CosmeticType.Shicka:
				itemHolder.GetChild(1).gameObject.SetActive(false);

				itemHolder.GetChild(0).Rotate(0, 180, 0);
				itemHolder.GetChild(0).GetComponent<MeshRenderer>().material = CosmeticsManager.cosmeticList[cosmetic].material;
				itemHolder.GetChild(0).GetComponent<MeshFilter>().mesh = shicka;
				itemHolder.GetChild(0).localScale = Vector3.one * size * 3;
				break;
		}
	}

	public static bool isRunning = false;
}
