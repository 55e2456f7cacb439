/// <summary>
/// A UnitySingleton for behaviours that use Photon: [RPC] methods and the photonView of its object.
/// </summary>
public class PhotonSingleton<T> : UnitySingleton<T> where T : PhotonSingleton<T>
{
	public PhotonView photonView
	{
		get { return GetComponent<PhotonView>(); }
	}
}
