/*
 * A clickable signal that opens or closes the Railway and Road in its children by setting their
 * braking flag, so a closed signal makes a train stop there. A railway whose parent is named
 * "Railway_rocks" can only be opened. Opening it uses one TNT from WorldUpdater, shakes the camera
 * and throws nearby cows.
 */
using UnityEngine;

[System.Serializable]
public class Semaforo : MonoBehaviour {

	public bool cerrado = true;
	public float radio_explosion = 20;
	
	private Railway via;
	private Road carretera;
	private bool is_rocks;
	
	private HighlightPlane high;
	
	
	void Start () {
	
		via = GetComponentInChildren<Railway>();
		carretera = GetComponentInChildren<Road>();
		
		if (via != null){
			via.setSemaforo(this);
			via.setFrenando(cerrado);
			// This needs the railway to have a parent transform.
			is_rocks = (via.transform.parent.name == "Railway_rocks");
		}
		if (carretera != null){
			carretera.setSemaforo(this);
			carretera.setFrenando(cerrado);
		}
		
		high = transform.Find("hilight_plane").GetComponent<HighlightPlane>();
		
	}
	
	
	public virtual void changeSemaforo() {
		//Piedras: solo se abren con dinamita, y para siempre
		if (is_rocks){
			// If the rocks are already open or no TNT is left, the click only flashes an error and
			// is not counted.
			if (!cerrado || WorldUpdater.num_tnt_restantes <= 0){
				high.setError();
				return;
			}
			WorldUpdater.num_tnt_restantes -= 1;
			WorldUpdater.time_last_bomb = Time.time;
			
			GameObject.Find("Main Camera").GetComponent<NoiseMovement>().StartNoise(true);
			
			foreach (GameObject vaca in GameObject.FindGameObjectsWithTag("cow")){
				Vector3 dir = vaca.transform.position - transform.position;
				// A cow 12 units away is inside the radius of 20, so it gets an impulse of 10
				// along the outward direction plus 15 upward.
				if (dir.magnitude < radio_explosion){
					vaca.GetComponent<Cow>().blow(dir.normalized*10 + Vector3.up*15);
				}
			}
		}
		
		WorldUpdater.num_clicks += 1;
		high.setClick();
		
		// The toggle comes after the rocks branch, so rocks go from closed to open. Open rocks are
		// refused above, so they never close again.
		cerrado = !cerrado;
		if (via != null) via.setFrenando(cerrado);
		if (carretera != null) carretera.setFrenando(cerrado);
	}
	
}
