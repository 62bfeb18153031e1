/*
 * Keeps one instance alive across scene loads; later copies destroy their GameObject.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour {
	
	static  DontDestroy destroyer;
	
	void Awake()
	{
		DontDestroyOnLoad(this);
		
		if (destroyer == null)
		{
			destroyer = this;
		}
		else
		{
			Destroy(gameObject);	
		}	
	}

}
