/*
 * Lever for a track junction. On Start it registers itself with the Railway_2x2_bifurc under its
 * bifurcacion object, and a click asks that junction to change state.
 */
using UnityEngine;

[System.Serializable]
public class Agulles : MonoBehaviour {

	public GameObject bifurcacion;
	
	void Start () {
		Railway_2x2_bifurc bif_obj = bifurcacion.GetComponentInChildren<Railway_2x2_bifurc>();
		bif_obj.setPalanca(transform.gameObject); //Para la resurreccion
	}
	
	void Update () {
	
	}
	
	public virtual void OnMouseUp (){
		Railway_2x2_bifurc bif_obj = bifurcacion.GetComponentInChildren<Railway_2x2_bifurc>();
		bif_obj.changeState();
	}
}
