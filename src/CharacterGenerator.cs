using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Dresses a character body from a PlayerInfo. Each equipped, visible item with a skinned mesh
/// becomes a part under the body, bound to the body's bones by name; mountable items are mounted
/// by their ItemInfo. The body prefabs are Resources "Prefabs/Characters/&lt;Male|Female&gt;&lt;BodyType&gt;".
/// </summary>
public class CharacterGenerator
{
    public enum BodyType { Base, Battle, Saloon, Tutorial }

    private const string BodyPrefabsPath = "Prefabs/Characters/";

    private static CharacterGenerator databaseInstance;

    public static CharacterGenerator DatabaseInstance
    {
        get { return databaseInstance ?? (databaseInstance = new CharacterGenerator()); }
    }

    public GameObject maleSaloonPrefab
    {
        get { return GetBodyPrefab(Gender.Male, BodyType.Saloon); }
    }

    public GameObject femaleSaloonPrefab
    {
        get { return GetBodyPrefab(Gender.Female, BodyType.Saloon); }
    }

    /// <summary>
    /// Genders other than Female get the male body. The prefabs are inactive, so an instance wakes
    /// only once Generate has dressed (and the caller has named) it.
    /// </summary>
    internal GameObject GetBodyPrefab(Gender gender, BodyType bodyType)
    {
        string path = BodyPrefabsPath + (gender == Gender.Female ? Gender.Female : Gender.Male) + bodyType;
        var prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
            Debug.LogError("Missing character prefab " + path);
        return prefab;
    }

    /// <summary>
    /// Replaces the parts of an earlier Generate on this body, refreshes the mounted items, and
    /// activates the body. Returns the same body.
    /// </summary>
    public static GameObject Generate(PlayerInfo playerInfo, GameObject body)
    {
        foreach (Transform child in body.transform)
        {
            if (child.GetComponent<SkinnedMeshRenderer>() != null)
            {
                child.parent = null;
                Object.Destroy(child.gameObject);
            }
        }

        IEnumerable<ItemInfo> items = playerInfo.inventory.Items;
        if (playerInfo.inventory.hotItem != null)
            items = items.Concat(new[] { playerInfo.inventory.hotItem });
        foreach (var item in items.ToArray())
        {
            if (!Store.IsSkinnableItem(item.StoreItem))
                item.RefreshInstanceOfActiveMesh(body);
            else if (item.IsEquipped && item.Visible)
                AddPart(item.ActiveMesh, body);
        }

        body.SetActive(true);
        return body;
    }

    private static void AddPart(StoreItemMesh mesh, GameObject body)
    {
        if (mesh == null || mesh.prefab == null)
            return;
        var part = (GameObject)Object.Instantiate(mesh.prefab);
        part.name = mesh.prefab.name;
        part.layer = body.layer;
        part.transform.SetParent(body.transform, false);

        var bones = new List<Transform>();
        foreach (var boneName in mesh.boneNames)
        {
            var bone = Utils.FindChild(body.transform, boneName);
            if (bone != null)
                bones.Add(bone);
            else
                Debug.LogWarning(body.name + " has no bone " + boneName + " for " + part.name);
        }
        var skin = part.GetComponent<SkinnedMeshRenderer>() ?? part.AddComponent<SkinnedMeshRenderer>();
        skin.bones = bones.ToArray();
        skin.rootBone = bones.Count > 0 ? bones[0] : body.transform;
    }
}
