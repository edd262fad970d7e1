/*
 * Builds a shared catalogue of 34 cosmetics once, then sorts it so entries of one type sit
 * together, ordered by rarity and then by name. Each Cosmetic loads its mesh from a child of the
 * "cosmetics" resource prefab and loads its material by resource name, so building the catalogue
 * needs those resources. Sorting moves entries, so array indices no longer match unlock ids.
 * GetFromUnlockId turns an unlock id into the current index, and GetRandomID also returns an
 * index, not an unlock id. The Awake guard relies on the static array outliving scene loads, so
 * the catalogue is built and sorted once.
 */
using UnityEngine;
using System.Linq;

public class CosmeticsManager : MonoBehaviour {

	/// <summary>
	/// Static, so every scene and every instance shares one catalogue. Every slot must be filled
	/// before the sort in Awake, because the sort reads fields of each entry.
	/// </summary>
	public static Cosmetic[] cosmeticList = new Cosmetic[34];

	public static Material defaultSkin;
	public static Material defaultShicka;

	void Awake () {
		// Slot 0 stays filled after the first run, even after sorting, so later instances skip
		// rebuilding and re-sorting the shared list.
		if(cosmeticList[0] != null)
				return;
		cosmeticList[0] = new Cosmetic(1, "Bandit mask", "bandit_mask", "Fez", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[1] = new Cosmetic(2, "Red cap", "cap", "Red Cap", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[2] = new Cosmetic(3, "Blue cap", "cap", "Blue Cap", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[3] = new Cosmetic(4, "Unicorn", "ice_cream_cap", "Ice Cream", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare);
		cosmeticList[4] = new Cosmetic(5, "Punk hair", "punk_hair", "Punk Hair", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[5] = new Cosmetic(6, "Fez", "fez", "Fez", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[6] = new Cosmetic(7, "Crown", "crown", "Gold Coin", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Epic);
		cosmeticList[7] = new Cosmetic(8, "White eyes", "white_eyes", "Big Eyes", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[8] = new Cosmetic(9, "BIG EYES", "big_eyes", "Big Eyes", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare);
		cosmeticList[9] = new Cosmetic(10, "BIG EARS", "big_ears", "Player", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[10] = new Cosmetic(11, "Long hair", "long_hair", "Fez", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[11] = new Cosmetic(12, "Gas mask", "gas_mask", "Gas Mask", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare);
		cosmeticList[12] = new Cosmetic(13, "Swollen head", "swollen_bear", "Player", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, true);
		cosmeticList[13] = new Cosmetic(14, "Polar bear", "", "Polar Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Common);
		cosmeticList[14] = new Cosmetic(15, "Fat bear", "fat_body", "Player", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true);
		cosmeticList[15] = new Cosmetic(16, "Muscular bear", "muscular_body", "Player", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true);
		cosmeticList[16] = new Cosmetic(17, "Bowtie", "bowtie", "Red Cap", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Common);
		cosmeticList[17] = new Cosmetic(18, "Golden bear", "", "Gold Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Epic);
		cosmeticList[18] = new Cosmetic(19, "Golden Shicka", "", "Gold Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Epic);
		cosmeticList[19] = new Cosmetic(20, "Red Shicka", "", "Red Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Common);
		cosmeticList[20] = new Cosmetic(21, "Green Shicka", "", "Green Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Common);
		cosmeticList[21] = new Cosmetic(22, "Pink bear", "", "Pink Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Rare);
		cosmeticList[22] = new Cosmetic(23, "Glasses", "glasses", "Red Cap", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[23] = new Cosmetic(24, "Capitalus suit", "capitalus_body", "Capitalus", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true);
		cosmeticList[24] = new Cosmetic(25, "Angel ring", "angel_ring", "Gold Coin", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare);
		cosmeticList[25] = new Cosmetic(26, "Santa Hat", "santa_hat", "Santa", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare);
		cosmeticList[26] = new Cosmetic(27, "Beard", "beard", "Fez", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[27] = new Cosmetic(28, "Reversed head", "reversed_head", "Player", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, true);
		cosmeticList[28] = new Cosmetic(29, "Dark Shicka", "", "Dark Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Rare);
		cosmeticList[29] = new Cosmetic(30, "White beard", "beard", "Santa", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[30] = new Cosmetic(31, "White hair", "long_hair", "Santa", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common);
		cosmeticList[31] = new Cosmetic(32, "Santa head", "santa_set", "Santa", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Epic);
		cosmeticList[32] = new Cosmetic(33, "Business bear", "shirt", "Business Bear", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true);
		cosmeticList[33] = new Cosmetic(34, "Red shirt", "shirt", "Red Shirt", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Common, true);


		// The sort key is type, then rarity, then name. Hat is the first enum value, so all hats
		// come first, with Common hats before Rare and Epic ones. From here on, index and unlockId
		// no longer line up.
		cosmeticList = cosmeticList.OrderBy(t => t.type).ThenBy(t => t.rarity).ThenBy(t => t.name).ToArray();

		// Fallback materials loaded from Resources. The as cast yields null if the asset is
		// missing or is not a Material.
		defaultSkin = Resources.Load("Player") as Material;
		defaultShicka = Resources.Load("Shicka") as Material;

		print("test : " + GetFromUnlockId(1));
	}

	/// <summary>
	/// Picks a rarity tier first, then draws random indices until one of that tier turns up.
	/// Integer Random.Range excludes its upper bound, so the roll is 0 to 100: 96–100 (5 of 101
	/// values) gives Epic (2), 71–95 (25) gives Rare (1), and 0–70 (71) gives Common (0).
	/// </summary>
	public static int GetRandomID() {
		int id = -1;

		int _rarity = 0;
		int _chance = Random.Range(0, 101);
		if(_chance > 95)
			_rarity = 2;
		else if(_chance > 70)
			_rarity = 1;

		while(id == -1) {
			int _id = Random.Range(0, cosmeticList.Length);
			if((int)cosmeticList[_id].rarity == _rarity) {
				id = _id;
			}
		}

		return id;
	}

	/// <summary>
	/// Linear scan that returns the sorted-array index whose unlockId matches, or -1 when none
	/// does. Unlock ids are 1-based and distinct in the list above.
	/// </summary>
	public static int GetFromUnlockId(int unlockId) {
		for(byte i = 0; i < cosmeticList.Length; i++) {
			if(cosmeticList[i].unlockId == unlockId)
				return i;
		}
		return -1;
	}
}

/// <summary>
/// One catalogue entry. unlockId is the stable id that GetFromUnlockId searches for, while the mesh
/// and material are resolved once, in the constructor.
/// </summary>
public class Cosmetic {
	public int unlockId;
	public string name;
	public Mesh model;
	public Material material;
	public bool hideBody;

	public enum CosmeticType { Hat, Body, Skin, Shicka }
	public CosmeticType type;

	public enum Rarity { Common, Rare, Epic }
	public Rarity rarity;

	public bool isPlayerMaterial;

	public Cosmetic(int _id, string _name, string _model, string _material, CosmeticType _type, Rarity _rarity, bool _hideBody = false) {
		unlockId = _id;
		name = _name;

		GameObject cosmetics = Resources.Load("cosmetics") as GameObject;
		// An empty model name, or a name with no matching child under the prefab, leaves model
		// null. This is how Skin and Shicka entries carry only a material.
		if(_model != string.Empty && cosmetics.transform.Find(_model) != null)
			model = cosmetics.transform.Find(_model).GetComponent<MeshFilter>().sharedMesh;
		else model = null;

		material = Resources.Load(_material) as Material;

		type = _type;
		rarity = _rarity;

		hideBody = _hideBody;
		// True only for entries that use the same "Player" material resource that defaultSkin
		// loads.
		isPlayerMaterial = _material == "Player";
	}
}
