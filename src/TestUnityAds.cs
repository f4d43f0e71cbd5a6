/*
 * Removes its own component as soon as it wakes, so nothing else in it runs.
 */
using UnityEngine;

public class TestUnityAds : MonoBehaviour
{
    void Awake()
    {
        Destroy(this);
    }
}
