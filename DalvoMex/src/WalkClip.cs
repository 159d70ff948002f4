using UnityEngine;

/// <summary>
/// A Clip that adds a walking speed, serialized as a Unity field.
/// </summary>
[System.Serializable]
public class WalkClip : Clip {
    public float walkSpeed;
}
