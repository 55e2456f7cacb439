using UnityEngine;

/// <summary>
/// Shows the store's selected item as its displayMode says. OnCharacter items show on the store
/// character, dressed again from the player's copy each time: an owned item is equipped on the copy
/// already; one not owned is tried on by a second character, dressed from a throwaway copy that buys
/// and equips it, standing in for the store character until Cleanup. A weapon is never worn
/// (ItemInfo.SetVisible), so its model is held up on the character. A Single3D item shows its model
/// at the 3D view point, a Sprite2D item a sprite named after its prefab at the 2D view point.
/// </summary>
public class Previewer
{
    private readonly PlayerInfo _playerInfo;
    private GameObject _instancedBody;
    private readonly Transform _d2ViewPoint;
    private readonly Transform _d3ViewPoint;

    private GameObject _tryOnBody;
    private GameObject _content;

    public Previewer(PlayerInfo playerInfo, GameObject instancedBody, Transform d2ViewPoint, Transform d3ViewPoint)
    {
        _playerInfo = playerInfo;
        _instancedBody = instancedBody;
        _d2ViewPoint = d2ViewPoint;
        _d3ViewPoint = d3ViewPoint;
    }

    /// <summary>
    /// Removes what the last preview added and shows the store character again.
    /// </summary>
    public void Cleanup()
    {
        if (_content != null)
            Object.Destroy(_content);
        if (_tryOnBody != null)
            Object.Destroy(_tryOnBody);
        _content = _tryOnBody = null;
        _instancedBody.SetActive(true);
    }

    /// <summary>
    /// A null item shows the character as the copy is dressed.
    /// </summary>
    public void Preview(VisualStoreItem visItem)
    {
        Cleanup();
        CharacterInstantiator.Refresh(_playerInfo, ref _instancedBody);
        if (visItem == null)
            return;

        var item = visItem.StoreItem;
        if (item.displayMode == DisplayMode.Sprite2D)
        {
            _content = new GameObject(item.PrefabName);
            _content.AddComponent<UISprite>().spriteName = item.PrefabName;
            Place(_content, _d2ViewPoint);
        }
        else if (item.displayMode == DisplayMode.Single3D)
            Place(_content = Model(item), _d3ViewPoint);
        else if (item.storeItemType == StoreItemType.Weapon)
            StoreItemMesh.Mount(_content = Model(item), _instancedBody, true);
        else if (!_playerInfo.inventory.HasItem(item))
            TryOn(item);
    }

    private static GameObject Model(StoreItem item)
    {
        return item.meshes.Count > 0 ? item.meshes[0].GetMountedElementInstance() : null;
    }

    private void TryOn(StoreItem item)
    {
        // Bought and equipped as the store's buy does, on a copy given just the price.
        var look = _playerInfo.Clone();
        look.inventory.yellowCoins = item.yellowGoldPrice;
        var tried = look.inventory.BuyItemYellowCoins(item);
        tried.SetVisible(true, null);
        look.inventory.Equip(tried, null);

        _tryOnBody = look.CreateVisualCharacter(CharacterGenerator.BodyType.Base);
        var bodyTr = _instancedBody.transform;
        _tryOnBody.transform.parent = bodyTr.parent;
        _tryOnBody.transform.localPosition = bodyTr.localPosition;
        _tryOnBody.transform.localRotation = bodyTr.localRotation;
        _tryOnBody.transform.localScale = bodyTr.localScale;
        NGUtils.SetLayerRecursively(_tryOnBody, _instancedBody.layer);
        _instancedBody.SetActive(false);
    }

    private static void Place(GameObject content, Transform viewPoint)
    {
        if (content == null)
            return;
        content.transform.parent = viewPoint;
        Utils.ResetTransform(content.transform, true);
        content.layer = viewPoint.gameObject.layer;
    }
}
