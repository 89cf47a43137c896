/*
 * Loads the bank audio clip once into a static field shared by every instance. PlayClink plays it
 * at this object's position.
 */
using UnityEngine;
        
       
[System.Serializable]
public class CoinsAnim : MonoBehaviour {

	private static AudioClip clink_clip=null;

	void Start () {
		if (clink_clip==null){
			clink_clip=(AudioClip)Resources.Load("Audio/Rails/Rail banco", typeof(AudioClip));
		}
	   
	}
	
	public void PlayClink(){
		AudioSource.PlayClipAtPoint(clink_clip,transform.position);
	}
}
