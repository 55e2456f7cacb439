/*
 * Prepares a character for the saloon scene. It adds a default capsule collider if none exists,
 * attaches an extension prefab, and finds the name label, head, hips and shade children. Each
 * frame it keeps the label and shade at the depth of the head and hips. It also sets the animator
 * from the gender and weapon category, and spawns display-only weapons.
 */
using UnityEngine;

public class SaloonPlayerController : MonoBehaviour {
    public Vector3 ShadowOffset = new Vector3(-0.04f, -0.04f, 0.01f);

    int weaponInHandHash;

    Animator animator;
    SaloonManager saloonManager;

    TextMesh nameLabel;
    TextMesh nameLabelShadow;
    Transform head;
    Transform hip;
    Transform shade;

    void Awake() {
        animator = transform.GetComponent<Animator>();
        saloonManager = FindObjectOfType<SaloonManager>();
        // This runs before the child lookups below, possibly so they can find children that come
        // from the attached extension prefab.
        FixComponents();
        
        weaponInHandHash = Animator.StringToHash("WeaponInHand");

        nameLabel = Utils.FindChild(transform, "NameLabel").GetComponent<TextMesh>();
        nameLabelShadow = Utils.FindChild(transform, "NameLabelShadow").GetComponent<TextMesh>();

        head = Utils.FindChild(transform, "Head");
        hip = Utils.FindChild(transform, "Hips");
        shade = Utils.FindChild(transform, "Shade");

        // Offsets the shadow text slightly from the label's position to give a drop-shadow look.
        nameLabelShadow.transform.localPosition = ShadowOffset;
    }

    void FixComponents() {
        var capsuleCollider = GetComponent<CapsuleCollider>();
        if (capsuleCollider == null) {
            capsuleCollider = gameObject.AddComponent<CapsuleCollider>();
            // These defaults apply only when the character has no capsule collider. An existing
            // collider is kept as it is.
            capsuleCollider.center = new Vector3(0, 0.88f, 0);
            capsuleCollider.radius = 0.25f;
            capsuleCollider.height = 1.75f;
        }

        var extension = Resources.Load<GameObject>("Prefabs/Saloon/SaloonCharacterExtensions");
        if (extension != null) {
            extension = Instantiate(extension) as GameObject;

            var extensionTransform = extension.transform;

            extensionTransform.parent = transform;
            
            Utils.ResetTransform(extensionTransform, true);
            // After the local transform is reset, scale is set to one so the extension is not
            // stretched under the character.
            extensionTransform.localScale = Vector3.one;

        } else {
            Debug.LogError("Cant find saloon character extensions", gameObject);
        }
    }

    /// <summary>
    /// Set animation bundle depending on the player gender(in terms of profession)
    /// </summary>
    public void AssignAnimation(Gender gender) {
        // Formats the enum name into the path, so `Gender.Female` loads
        // "Animators/Saloon/FemaleInSaloon".
        var runtimeAnimator = Resources.Load(string.Format("Animators/Saloon/{0}InSaloon", gender)) as RuntimeAnimatorController;
        animator.runtimeAnimatorController = runtimeAnimator;
    }
    
    void Update() {
        // Only z follows the head and hips, so the label and shade keep their own x and y.
        nameLabel.transform.position = new Vector3(nameLabel.transform.position.x, nameLabel.transform.position.y, head.position.z);
        shade.position = new Vector3(shade.position.x, shade.position.y, hip.position.z);
    }

    public void SetPlayerNameLabel(string name) {
        nameLabel.text = name;
        nameLabelShadow.text = name;
        // Parenting the shadow to the label makes it follow the label's per-frame depth change.
        nameLabelShadow.transform.parent = nameLabel.transform;

        shade.gameObject.SetActive(true);

        // Only the first line of a multi-line label is compared. When it equals the local player's
        // name, the saloon GUI is turned off.
        if (PhotonNetwork.playerName.CompareTo(name.Split('\n')[0]) == 0) {
            saloonManager.IsGUIOn = false;
            CloudConnect.DebugPhoton(PhotonNetwork.playerName);
        }
    }

    public Weapon SpawnWeapon(ItemInfo weaponInfo) {
        var prefabName = weaponInfo.StoreItem.PrefabName;
        var weapon = (Instantiate(Resources.Load("Prefabs/Weapons/" + prefabName)) as GameObject).GetComponent<Weapon>();
        weapon.gameObject.name = prefabName;

        // The weapon is only shown, so its crosshair is disabled and any bullet children are
        // destroyed.
        weapon.GetComponent<Crosshair>().enabled = false;
        // removes bullets since we do not shoot in helper
        var bulletHead = Utils.FindChild(weapon.transform, "bulletHead");
        var bulletShell = Utils.FindChild(weapon.transform, "bulletShell");

        if (bulletHead != null)
            Destroy(bulletHead.gameObject);
        if (bulletShell != null)
            Destroy(bulletShell.gameObject);

        return weapon;
    }

    public void SetWeaponInHand(Weapon weapon) {
        SetWeaponInHand(weapon.WeaponCategory);
    }

    public void SetWeaponInHand(string weaponCategory) {
        var weaponInhand = EnumDesc<WeaponInHand>.GetValue(weaponCategory);

        // A category that maps to `NONE` leaves the animator untouched. Otherwise the animator
        // keeps animating even when culled, and the integer parameter is set to the enum value.
        if (weaponInhand != WeaponInHand.NONE) {
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            animator.SetInteger(weaponInHandHash, (int)weaponInhand);
        }
    }
}
