// Stand-in for PUN's script base in namespace Photon: Photon.MonoBehaviour (with photonView).

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView cachedView;

		public PhotonView photonView
		{
			get
			{
				if (cachedView == null) cachedView = PhotonView.Get(this);
				return cachedView;
			}
		}
	}
}
