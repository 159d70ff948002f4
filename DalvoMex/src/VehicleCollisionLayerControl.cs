/*
 * Each frame, casts a ray forward and makes a spawn-protection collider it hits passable as a
 * trigger for a vehicle or helicopter of the same team, and solid for other teams.
 */
using UnityEngine;

public class VehicleCollisionLayerControl : MonoBehaviour {

	void Update () {

		RaycastHit hit;
		if (Physics.Raycast (transform.position, transform.forward, out hit, Mathf.Infinity)) {

			VehicleBehaviour VB = GetComponent<VehicleBehaviour>();
			HelicopterBehaviour HB = GetComponent<HelicopterBehaviour>();

			// Hits without spawn protection are left unchanged.
			if( hit.collider.GetComponent<SpawnProtection>() == null )
				return;

			if(VB !=null){

				if( hit.collider.GetComponent<SpawnProtection>().Team == VB.teamName){
					hit.collider.isTrigger = true;
				}else{
					hit.collider.isTrigger = false;
				}

			}

			if(HB !=null){
				if( hit.collider.GetComponent<SpawnProtection>().Team == HB.teamName){
					hit.collider.isTrigger = true;
				}else{
					hit.collider.isTrigger = false;
				}

			}
		}
	}
}
