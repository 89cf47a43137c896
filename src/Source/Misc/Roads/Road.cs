/*
 * A base for road pieces: every hook is an empty virtual, and getTrain, typed as a CarMovement,
 * gives null unless overridden.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
 
[System.Serializable]
public class Road : MonoBehaviour {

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

	public virtual void setSemaforo (Semaforo s){
	}

	public virtual void setFrenando (bool fr){
	}

	public virtual CarMovement getTrain (){
		return null;
	}
}
