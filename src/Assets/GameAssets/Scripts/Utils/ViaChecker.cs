/*
 * Rounds x and z divided by five at start to get this object's 5-unit track grid cell.
 */
using System;
using UnityEngine;

[Serializable]
public class ViaChecker : MonoBehaviour
{
    public virtual void Start()
    {
        int viaX = (int) Mathf.Round(transform.position.x / 5f);
        int viaZ = (int) Mathf.Round(transform.position.z / 5f);
    }
}
