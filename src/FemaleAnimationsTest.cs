/*
 * Lays out a preview line-up of characters, one for each animator controller. Females stand in a
 * column at x = 0 and males at x = 5, with 4 units between them along z. Each copy has its
 * NetworkCharacter and PowerupsPouch components removed and is built by CharacterGenerator from a
 * default PlayerInfo of that gender. It then gets an avatar chosen from the controller's name.
 * Both loops hand out the same weapons array from its start, mounting one weapon per character
 * until the weapons run out.
 */
using UnityEngine;

public class FemaleAnimationsTest : MonoBehaviour
{
	public GameObject female;
	public Avatar fOldAvatar;
	public Avatar fNewAvatar;
	public RuntimeAnimatorController[] fAnimators;
    public GameObject male;
	public Avatar mOldAvatar;
	public Avatar mNewAvatar;
	public RuntimeAnimatorController[] mAnimators;
	public GameObject[] weapons;

    void Start()
    {
		// The z offset grows by 4 for each character, so the first stands at z = 0, the second at
		// z = 4 and so on.
		float z = 0;
		int weaponIndex = 0;
        PlayerInfo pInfo = new PlayerInfo(Gender.Female);

		foreach (RuntimeAnimatorController animator in fAnimators)
		{
			GameObject g = GameObject.Instantiate(female) as GameObject;
			// These components are removed so the preview copies carry no networking or power-up
			// behaviour.
			Destroy(g.GetComponent<NetworkCharacter>());
			Destroy(g.GetComponent<PowerupsPouch>());
			// Generate returns the object to use from here on, so g is reassigned before the
			// animator is set on it.
			g = CharacterGenerator.Generate(pInfo, g);
			g.GetComponent<Animator>().runtimeAnimatorController = animator;

			// Controllers whose names contain RocketLauncher or FlamesThrower get the new avatar.
			// Names containing AfterBattle or InSaloon keep the prefab's own avatar. All other
			// names get the old avatar.
			if (animator.name.Contains("RocketLauncher") || animator.name.Contains("FlamesThrower"))
			{
				g.GetComponent<Animator>().avatar = fNewAvatar;
			}
			else if (!animator.name.Contains("AfterBattle") && !animator.name.Contains("InSaloon"))
			{
				g.GetComponent<Animator>().avatar = fOldAvatar;
			}

			g.name = animator.name;
			g.transform.position = new Vector3(0, 0, z);
			z += 4;

			// Once every weapon has been used, the remaining characters stay unarmed. For example,
			// 3 weapons and 5 controllers arm only the first three characters.
			if (weapons.Length == weaponIndex)
				continue;

			GameObject w = GameObject.Instantiate(weapons[weaponIndex]) as GameObject;
			w.name = weapons[weaponIndex].name;
			// The crosshair is turned off on each mounted copy.
			w.GetComponent<Crosshair>().enabled = false;
			StoreItemMesh.Mount(w, g, true);
			weaponIndex++;
		}


		// The male column starts over at z = 0 and reuses the weapons from the first one.
		z = 0;
		weaponIndex = 0;
		pInfo = new PlayerInfo(Gender.Male);

		foreach(RuntimeAnimatorController aniamtor in mAnimators)
		{
			GameObject g = GameObject.Instantiate(male) as GameObject;
			Destroy(g.GetComponent<NetworkCharacter>());
			Destroy(g.GetComponent<PowerupsPouch>());
			g = CharacterGenerator.Generate(pInfo, g);


			g.GetComponent<Animator>().runtimeAnimatorController = aniamtor;

			if (aniamtor.name.Contains("RocketLauncher") || aniamtor.name.Contains("FlamesThrower"))
			{
				g.GetComponent<Animator>().avatar = mNewAvatar;
			}
			else if (!aniamtor.name.Contains("AfterBattle") && !aniamtor.name.Contains("InSaloon"))
			{
				g.GetComponent<Animator>().avatar = mOldAvatar;
			}

			g.name = aniamtor.name;
			// Males go in a second column, 5 units along x from the females.
			g.transform.position = new Vector3(5, 0, z);
			z += 4;

			if (weapons.Length == weaponIndex)
				continue;

			GameObject w = GameObject.Instantiate(weapons[weaponIndex]) as GameObject;
			w.name = weapons[weaponIndex].name;
			w.GetComponent<Crosshair>().enabled = false;
			StoreItemMesh.Mount(w, g, true);
			weaponIndex++;
		}
    }
}
