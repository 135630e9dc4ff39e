/*
 * Keeps the object this component sits on alive across scene loads.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{

	private void Awake ()
	{
		DontDestroyOnLoad (gameObject);
	}

}
