using UnityEngine;

/// <summary>
/// Creates dressed characters: the body prefab for the player's gender and body type, dressed by
/// CharacterGenerator.
/// </summary>
public static class CharacterInstantiator
{
    public static GameObject InstantiateCharacter(PlayerInfo playerInfo, CharacterGenerator.BodyType bodyType)
    {
        return CharacterGenerator.Generate(playerInfo, InstantiateBody(playerInfo, bodyType));
    }

    /// <summary>
    /// Named "male" or "female" before it wakes, as PlayerIdlesController on the idle body
    /// expects.
    /// </summary>
    public static GameObject InstantiateIdleCharacter(PlayerInfo playerInfo, CharacterGenerator.BodyType bodyType)
    {
        var body = InstantiateBody(playerInfo, bodyType);
        body.name = EnumDesc<Gender>.GetDescription(playerInfo.Gender == Gender.Female ? Gender.Female : Gender.Male);
        return CharacterGenerator.Generate(playerInfo, body);
    }

    /// <summary>
    /// Dresses the body again after items or mesh variants changed (e.g. after Fixer.Fix). The
    /// body is kept; a null body is left null.
    /// </summary>
    public static void Refresh(PlayerInfo playerInfo, ref GameObject instancedBody)
    {
        if (instancedBody != null)
            instancedBody = CharacterGenerator.Generate(playerInfo, instancedBody);
    }

    private static GameObject InstantiateBody(PlayerInfo playerInfo, CharacterGenerator.BodyType bodyType)
    {
        return (GameObject)Object.Instantiate(CharacterGenerator.DatabaseInstance.GetBodyPrefab(playerInfo.Gender, bodyType));
    }
}
