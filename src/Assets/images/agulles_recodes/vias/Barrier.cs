/*
 * Level-crossing barrier that a click closes for five seconds. Closing sets braking on the road
 * pieces of its three linked sections and plays the barrier-down animation. FixedUpdate counts the
 * time down and blinks the highlight faster near the end, then releases the roads, raises the
 * barriers and plays a sound. Clicking while the barrier is already closed only shows an error
 * highlight.
 */
using UnityEngine;

[System.Serializable]
public class Barrier : MonoBehaviour {

    /// <summary>
    /// estado starts at false, which equals BARRIER_OPEN, so the barrier begins open.
    /// </summary>
    private bool BARRIER_OPEN=false;
	private bool BARRIER_CLOSED=true;
	public GameObject tramo1;
	public GameObject tramo2;
	public GameObject tramo3;
	
    private bool estado;
    private float time_remaining;
    
	private HighlightPlane high;	
	
	public AudioClip greenlight_clip;
	
	
	void Start () {
	
		high = transform.Find("hilight_plane").GetComponent<HighlightPlane>();
		
		high.setEnabled();
		
	}
	
    void FixedUpdate() {
	
		
		if (estado==BARRIER_CLOSED){
			int blink=0;
			// Below 2 s the highlight flips every 0.1 s, and between 2 and 3 s every 0.2 s. Above
			// 3 s blink stays 0, so the highlight is off.
			if(time_remaining<2){ blink = (int)(time_remaining*10.0f%2.0f); }
			else if(time_remaining<3){ blink = (int)(time_remaining*5.0f%2.0f); }
			if (blink==0) high.setDisabled();
			else          high.setEnabled();
			
		    time_remaining-=Time.fixedDeltaTime;
		    if (time_remaining<=0){
			    AudioSource.PlayClipAtPoint(greenlight_clip,this.transform.position);
				
				estado=BARRIER_OPEN;
				// Resets the timer so the countdown does not continue into negative values.
				time_remaining=0;
				
				
				Road_01 rail_read;
				rail_read = tramo1.GetComponentInChildren<Road_01>();
				rail_read.setFrenando(false);
				
				rail_read = tramo2.GetComponentInChildren<Road_01>();
				rail_read.setFrenando(false);

				rail_read = tramo3.GetComponentInChildren<Road_01>();
				rail_read.setFrenando(false);
				
								
				transform.Find("dummy_01/barrier").animation.Play("barrier_up");
				transform.Find("dummy_02/barrier").animation.Play("barrier_up");
				
				high.setEnabled();
				
		    }
	    }
	}
	
    void OnMouseUp() {
        changeBarrier();
	}
	
	
	/// <summary>
	/// Only the open state accepts a close. Reopening happens only when the timer runs out.
	/// </summary>
	public virtual void changeBarrier() {
		//Cerrar
		if (estado==BARRIER_OPEN){		
			
			WorldUpdater.num_clicks += 1;
			high.setClick();
			
			estado = BARRIER_CLOSED;
			time_remaining = 5;
			
			Road_01 rail_read;
			rail_read = tramo1.GetComponentInChildren<Road_01>();
			rail_read.setFrenando(true);
			rail_read = tramo2.GetComponentInChildren<Road_01>();
			rail_read.setFrenando(true);
			rail_read = tramo3.GetComponentInChildren<Road_01>();
			rail_read.setFrenando(true);
			
			transform.Find("dummy_01/barrier").animation.Play("barrier_down");
			transform.Find("dummy_02/barrier").animation.Play("barrier_down");
		}
		else{
			//Hilight: rojo
			high.setError();
		}
	}     
    
	
}
