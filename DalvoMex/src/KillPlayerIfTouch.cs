/*
 * On collision, deals 10000 damage to a body carrying PlayerNetworkController, through its
 * PlayerDamage, and separately to any VehicleDamage.
 */
using UnityEngine;

public class KillPlayerIfTouch : MonoBehaviour
{
	public void OnCollisionEnter(Collision c)
	{
		if (c.gameObject.GetComponent<PlayerNetworkController>() != null)
		{
			c.gameObject.GetComponent<PlayerDamage>().TotalDamage(10000f);
		}
	    
		if (c.gameObject.GetComponent<VehicleDamage>() != null)
		{
			c.gameObject.GetComponent<VehicleDamage>().ApplyDamage(10000f);
		}
	}
}
