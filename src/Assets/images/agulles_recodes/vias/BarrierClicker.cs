/*
 * Component with an empty Update and no other behavior.
 */
using UnityEngine;

[System.Serializable]
public class BarrierClicker : MonoBehaviour {

	void Update () {
	
	}
}
