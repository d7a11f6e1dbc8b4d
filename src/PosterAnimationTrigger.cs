using UnityEngine;

public class PosterAnimationTrigger : MonoBehaviour {

    public GameObject GO;
    public Renderer Trexrenderer;
    private bool firsttime = true;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // GO is switched on only on the frame visibility starts; losing visibility switches it off
        // and rearms that.
        if (Trexrenderer.isVisible) { if (firsttime) { GO.SetActive(true); firsttime = false; }}
        else { GO.SetActive(false); firsttime = true; }
	}
}
