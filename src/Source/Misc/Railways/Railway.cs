/*
 * A base for track pieces: every hook here is an empty virtual for a piece to override, and
 * getTrain gives null unless a piece overrides it.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class Railway : MonoBehaviour {

	public virtual void Start (){
	}

	public virtual void Update (){
	}

	public virtual void OnTriggerEnterNew (GameObject other){
	}
	
	public virtual void OnTriggerExitNew (GameObject other){
	}

	public virtual void OnMouseUp (){
	}

	public virtual void FixedUpdate (){
	}

	public virtual void setSemaforo (Semaforo s){
	}

	public virtual void setFrenando (bool fr){
	}

	public virtual TrainMovement getTrain (){
		return null;
	}

	public virtual void changeState (){
	}

	public virtual void setPalanca (GameObject pal){
	}
}
