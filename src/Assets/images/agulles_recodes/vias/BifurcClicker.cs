/*
 * Passes a mouse release on this object to the Railway_2x2_bifurc found under a fixed child path,
 * so clicking here acts like clicking the junction itself.
 */
using UnityEngine;

[System.Serializable]
public class BifurcClicker : MonoBehaviour {
     
    void OnMouseUp()
    {
		Railway_2x2_bifurc rail_read;
		rail_read = transform.Find("Railway_2x2_bifurc_arrow_02/Railway_2x2").GetComponent<Railway_2x2_bifurc>();
        rail_read.OnMouseUp();
    }
	
}
