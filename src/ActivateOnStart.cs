/*
 * Activates every GameObject in the assigned array when the component starts.
 */
using UnityEngine;

public class ActivateOnStart : MonoBehaviour {

    public GameObject[] gameObjects;

	protected void Start () {
        foreach (GameObject go in gameObjects)
        {
            go.SetActive(true);
        }
	}
}
