using System;
using UnityEngine;

/// <summary>
/// One mesh variant of a store item. A skinned mesh names the body bones it is bound to
/// (CharacterGenerator binds it); a mesh without boneNames is mountable: an instance of its prefab
/// is mounted on a node of the body. Variant prefabs are named "&lt;base&gt;_&lt;fitting item&gt;",
/// e.g. "SlimJeans_SteadyBoots".
/// </summary>
[Serializable]
public class StoreItemMesh
{
    public string name;
    public GameObject prefab;
    public string[] boneNames;

    /// <summary>
    /// On a mountable element: the body bone for each mount node. Node 0 is where it is worn;
    /// Powerup mounts node 2 (left hand) or 3 (right hand) to throw.
    /// </summary>
    public class MountNodes : MonoBehaviour
    {
        public string[] nodes;
    }

    /// <summary>
    /// A new instance of the prefab, named like it; null when there is no prefab.
    /// </summary>
    public GameObject GetMountedElementInstance()
    {
        if (prefab == null)
            return null;
        var instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
        instance.name = prefab.name;
        return instance;
    }

    public static void Mount(GameObject element, GameObject body)
    {
        Mount(element, body, true);
    }

    /// <summary>
    /// Mounts the element on its node 0. snapToNode puts it at the node's origin; otherwise it
    /// keeps its world pose. A null element is ignored.
    /// </summary>
    public static void Mount(GameObject element, GameObject body, bool snapToNode)
    {
        Mount(element, body, 0, snapToNode);
    }

    public static void Mount(GameObject element, GameObject body, int nodeNumber)
    {
        Mount(element, body, nodeNumber, true);
    }

    /// <summary>
    /// The node's bone is found anywhere under the body; an element without that node, or a body
    /// without that bone, is mounted on the body's root.
    /// </summary>
    static void Mount(GameObject element, GameObject body, int nodeNumber, bool snapToNode)
    {
        if (element == null || body == null)
            return;
        Transform node = null;
        var mountNodes = element.GetComponent<MountNodes>();
        if (mountNodes != null && mountNodes.nodes != null && nodeNumber < mountNodes.nodes.Length)
        {
            node = Utils.FindChild(body.transform, mountNodes.nodes[nodeNumber]);
            if (node == null)
                Debug.LogWarning(body.name + " has no mount node " + mountNodes.nodes[nodeNumber] + " for " + element.name);
        }
        element.transform.SetParent(node ?? body.transform, !snapToNode);
        if (snapToNode)
        {
            element.transform.localPosition = Vector3.zero;
            element.transform.localRotation = Quaternion.identity;
        }
    }

    public static void Dismount(GameObject element)
    {
        if (element != null)
            element.transform.parent = null;
    }

    /// <summary>
    /// A cut version is a variant fitted to another item: its prefab name has a "_" suffix.
    /// </summary>
    public static bool IsMeshCutVersion(StoreItemMesh mesh)
    {
        return mesh != null && mesh.prefab != null && CalculateOriginalMeshName(mesh.prefab.name) != mesh.prefab.name;
    }

    /// <summary>
    /// "Hair_2" becomes "Hair", and "Hair" is unchanged. Everything from the last underscore on is
    /// cut, so "Long_Hair" becomes "Long".
    /// </summary>
    public static string CalculateOriginalMeshName(string meshName) {
        int indexOfLastUnderScore = meshName.LastIndexOf('_');
        if (indexOfLastUnderScore < 0) {
            return meshName;
        }

        return meshName.Substring(0, indexOfLastUnderScore);
    }
}
