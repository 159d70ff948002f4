/*
 * Puts an object to sleep when no marked target is near, and wakes it when one returns. Each
 * frame, Update looks within a sphere of radius distance for a collider carrying
 * IdleProxymityScannerTarget. Only when the result flips between found and not found does it call
 * StartIdle or RemoveFromIdle, which switch the listed colliders, rigidbodies, behaviours and
 * objects off or on. If a player has entered the attached vehicle or helicopter, the scanner turns
 * itself off for good once the room menu is showing or the vehicle is being driven.
 */
using UnityEngine;
using System.Collections.Generic;


public class IdleProximityScanner : MonoBehaviour {


	private VehicleBehaviour vb;
	private HelicopterBehaviour hb;
	public List<Collider> ColliderList;
	public List<Rigidbody> RigidbodyList;
	public List<MonoBehaviour> MonoBehaviourList;
	public List<Transform> TransformList;
	public float distance;
	/// <summary>
	/// Starts true, so a first frame with no target puts the object to sleep, while a first frame
	/// with a target changes nothing.
	/// </summary>
	private bool awake = true;

    /// <summary>
    /// Set to false to have Start disable the scanner before its first Update.
    /// </summary>
    public bool Active = true;

	void Start ()
    {
        if (!Active)
        {
            this.enabled = false;
            Debug.LogWarning("I am not active, so I will disable my self", this);
        }
	}

	void Update () {
        
		// These checks apply only after a player has entered at least once. Until a component is
		// found, the lookup is repeated every frame.
		if (vb && vb.PlayerEnteredAtLeastOneTime)
        {
            if (RoomMultiplayerMenu.instance.isActiveAndEnabled)
            {
                this.enabled = false;
                return;
            }

            if (vb && vb.PlayerInside && vb.IsBeingDriven)
            {
                this.enabled = false;
                return;
            }
        }

		else if (!vb)
        {
            vb = GetComponent<VehicleBehaviour>();
        }


		if (hb && hb.PlayerEnteredAtLeastOneTime)
        {
            if (RoomMultiplayerMenu.instance.isActiveAndEnabled)
            {
                this.enabled = false;
                return;
            }

            if (hb && hb.PlayerInside && hb.IsBeingDriven)
            {
                this.enabled = false;
                return;
            }
        }

		else if (!hb)
        {
            hb = GetComponent<HelicopterBehaviour>();
        }


		// The awake flag makes each switch happen once per change rather than on every frame.
		if (SeekForTarget (distance))
        {
            if (this.awake)
                return;
			
            this.awake = true;
			
            this.RemoveFromIdle ();
        } 
		else 
		{
            if (!this.awake)
                return;
			
            this.awake = false;
			
            this.StartIdle ();
        }
    }
    /// <summary>
    /// Reverses StartIdle. Each list may be null or empty, and destroyed entries are skipped by
    /// Unity's null test.
    /// </summary>
    private void RemoveFromIdle()
    {
        if (ColliderList != null && ColliderList.Count > 0)
        {
            foreach (Collider _collider in ColliderList)
            {
                if(_collider)
                    _collider.enabled = true;
            }
        }

        if (RigidbodyList != null && RigidbodyList.Count > 0)
        {
            foreach (Rigidbody _rigidbody in RigidbodyList)
            {
                if(_rigidbody)
                    _rigidbody.isKinematic = false;
            }
        }

        if (MonoBehaviourList != null && MonoBehaviourList.Count > 0)
        {
            foreach (MonoBehaviour _monoBehaviour in MonoBehaviourList)
            {
                if(_monoBehaviour)
                    _monoBehaviour.enabled = true;
            }
        }

        if (TransformList != null && TransformList.Count > 0)
        {
            foreach (Transform _transform in TransformList)
            {
                if(_transform)
                    _transform.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Sleeping disables colliders, makes rigidbodies kinematic so physics stops moving them,
    /// disables behaviours and deactivates the listed objects.
    /// </summary>
    private void StartIdle()
    {
        if (ColliderList != null && ColliderList.Count > 0)
        {
            foreach (Collider _collider in ColliderList)
            {
                if (_collider)
                    _collider.enabled = false;
            }
        }

        if (RigidbodyList != null && RigidbodyList.Count > 0)
        {
            foreach (Rigidbody _rigidbody in RigidbodyList)
            {
                if (_rigidbody)
                    _rigidbody.isKinematic = true;
            }
        }

        if (MonoBehaviourList != null && MonoBehaviourList.Count > 0)
        {
            foreach (MonoBehaviour _monoBehaviour in MonoBehaviourList)
            {
                if (_monoBehaviour)
                    _monoBehaviour.enabled = false;
            }
        }

        if (TransformList != null && TransformList.Count > 0)
        {
            foreach (Transform _transform in TransformList)
            {
                if (_transform)
                    _transform.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Returns true at the first overlapping collider whose GameObject has a target component, so
    /// one marked object is enough.
    /// </summary>
    bool SeekForTarget(float radius)
    {
        Collider[] surrondingObjects = Physics.OverlapSphere(transform.position, radius);
        foreach (Collider collider in surrondingObjects)
        {
            IdleProxymityScannerTarget target = collider.GetComponent<IdleProxymityScannerTarget>();
            if (target != null)
            {
                return true;
            }
        }
        return false;
    }
   void OnDrawGizmosSelected() {
     // Display the scan radius when selected
     Gizmos.color = Color.green;
     Gizmos.DrawWireSphere (transform.position, distance);
     }
}
