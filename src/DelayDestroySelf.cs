/*
 * Destroys its own GameObject once Delay seconds have passed since it was last enabled; a Delay of
 * zero or less never destroys it.
 */
using UnityEngine;

public class DelayDestroySelf : MonoBehaviour {

    public float Delay;
    private float EnableTime;
    void OnEnable()

    {
        EnableTime = Time.time;
    }
	void Start () 
    {	
	}
	
	// Update is called once per frame
	void Update () {
        if (Delay > 0 && Time.time - EnableTime >= Delay)
        {
            Destroy(this.gameObject);
        }
	}
}
