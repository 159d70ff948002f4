/*
 * Component attached to a rank sprite object; its Start and Update bodies run no code.
 */
using UnityEngine;

public class RankSprite : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
