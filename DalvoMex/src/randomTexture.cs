/*
 * Gives a character body a random texture from possibleTextures. In a Photon room, only the owner
 * of the root PhotonView picks an index and sends it to everyone with a buffered RPC, so every
 * client, late joiners included, applies the same texture. Offline the index is applied directly.
 * Ragdoll copies never pick.
 */
using UnityEngine;

public class randomTexture : MonoBehaviour
{
    public SkinnedMeshRenderer bodyMesh;
    public Texture[] possibleTextures;

    public int activeTexture;

    public bool isRagdoll;

    void Start()
    {
        if (PhotonNetwork.room != null)
        {
            if (!isRagdoll)
            {
                if (PhotonView.Get(transform.root.gameObject).isMine)
                {
                    // The integer Random.Range excludes its maximum, so the index runs from 0 to
                    // Length−1; an empty array gives 0, and applyNewTexture then has no valid
                    // index.
                    PhotonView.Get(transform.root.gameObject).RPC("applyNewTexture", PhotonTargets.AllBufferedViaServer, Random.Range(0, possibleTextures.Length));
                }
            }
        }
        else
        {
            if (!isRagdoll)
            {
                applyNewTexture(Random.Range(0, possibleTextures.Length));
            }
        }
    }

    /// <summary>
    /// textureIndex must be a valid index into possibleTextures; material makes a copy for this renderer.
    /// </summary>
    [PunRPC]
    public void applyNewTexture(int textureIndex)
    {
        activeTexture = textureIndex;
        bodyMesh.material.SetTexture("_MainTex", possibleTextures[activeTexture]);
    }
}
