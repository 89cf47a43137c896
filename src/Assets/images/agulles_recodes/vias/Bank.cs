/*
 * Holds a train at a bank stop and pays out gold while it stands still there. When the locomotive
 * of the matching color enters the trigger, the bank records it and sets braking on its three
 * child rail pieces. Update then adds about 100 gold per second to WorldUpdater.gold_earned, up to
 * moneyLimit, while a coin animation plays. A click releases the brakes so the train can leave,
 * and leaving the trigger clears the recorded train.
 */
using UnityEngine;

[System.Serializable]
public class Bank : MonoBehaviour {

	
	private Transform[] vias;
	
	private TrainMovement train;
	
	private HighlightPlane high;
	
	private Transform coins;
	
	public int moneyLimit = 300;
	private int moneyEarned;
	private float moneyPending;
	
	public int trainColor = 1;
	
	
	void Start () {
	
		// Sized for three children tagged "via". These are the rail pieces that this bank brakes
		// and releases.
		vias = new Transform[3];
		int i=0;
		Transform child;
		
		foreach( Transform tr in transform ) 
		{
			child = tr;
            if (child.tag == "via")
            {
				vias[i] = child;
				i++;
            }
		}
		
		Railway_1x1 rail_read;
        foreach (Transform via in vias)
        {
			rail_read = via.GetComponent<Railway_1x1>();
			// Starts with no signal and no braking on the bank's rails.
			rail_read.setSemaforo(null);
			rail_read.setFrenando(false);
        }
		
		train=null;
		
		high=transform.Find("hilight_plane").GetComponent<HighlightPlane>();
		high.setDisabled();
		
		
		coins = transform.Find("coin-anim/coin"); 
		
	}
	
	void Update () {
	
		// Pays only while the recorded train is fully stopped.
		if (train!=null && train.vel_act==0){
			
			if (moneyEarned<moneyLimit){
				// Adds fractional gold over time. For example, with a 0.016 s frame, pending
				// becomes 1.6, dmoney is 1, and 0.6 is carried to the next frame.
				moneyPending += Time.deltaTime*100;
				int dmoney = (int)Mathf.Floor(moneyPending);
				moneyPending -= dmoney;
				// Caps the total so that moneyEarned never goes past moneyLimit. For example, with
				// 299 earned, a limit of 300 and dmoney 2, only 1 is paid.
				if ((dmoney+moneyEarned)>moneyLimit){ 
					dmoney = moneyLimit-moneyEarned;
				}
				moneyEarned+=dmoney;
				WorldUpdater.gold_earned+=dmoney;
			
			    if (dmoney>0 && !coins.animation.isPlaying){
			        coins.gameObject.active=true;
				    coins.animation.Play();
			    }
			    else if(dmoney==0 && coins.animation.isPlaying){
				    coins.animation.Stop();
			        coins.gameObject.active=false;
				}
			}
			//Que pare en un destello de cash flow extrax!
			else if(coins.animation.isPlaying){
				coins.animation.Stop();
			    coins.gameObject.active=false;
			}
			
		}
	}
	
	public void setFrenando(bool fr){
		Railway_1x1 rail_read;
        foreach (Transform via in vias)
        {
			rail_read = via.GetComponent<Railway_1x1>();
			rail_read.setFrenando(fr);
        }
		
	}
	
	
	void OnTriggerEnter(Collider other){
		if (other.tag == "Player" ){
			TrainMovement _train = other.GetComponent<TrainMovement>();
			// Only a locomotive changes the bank's state. Wagons only light the highlight.
			if (!_train.is_wagon){
				if (_train.color==trainColor){
					train = _train;
					setFrenando(true);
				}
				else{
					setFrenando(false);
				}
			}
			high.setEnabled();
		}
		
		
		
	}
	
	void OnTriggerExit(Collider other){
		if (other.tag == "Player" ){
			TrainMovement _train = other.GetComponent<TrainMovement>();
			if(!_train.is_wagon){
					train = null;
					setFrenando(false);
			}
			high.setDisabled();
		}
		
		
	}
	
	
	void OnMouseUp(){
		// A click while a train is held releases it. With no train held, the click only shows the
		// error highlight.
		if (train!=null){
			WorldUpdater.num_clicks += 1;
			setFrenando(false);
			high.setClick();
		}
		else{
			high.setError();
		}
	}
}
