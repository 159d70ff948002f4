/*
 * Flashes a protection shell when it is hit: GetHit makes the color fully opaque and plays a
 * sound, and Update fades the alpha back to zero.
 */
using UnityEngine;


public class SpawnProtection : MonoBehaviour
{
    public string Team;

    public Color ProtectionColor = Color.red;
    private Color current;

    public AudioClip HitClip;
    void Start()
    {
        current = ProtectionColor;
        current.a = 0;
        GetComponent<Renderer>().material.color = current;
    }

    void Update()
    {
        // At 5 per second, a full flash fades out in 0.2 seconds.
        current.a -= 5 * Time.deltaTime;

        if (current.a <= 0)
        {
            current.a = 0;
        }

        GetComponent<Renderer>().material.color = current;
    }

    public void GetHit()
    {
        current.a = 1;
        Audio.instance.PlaySound(HitClip, 1, transform.position);
    }
}
