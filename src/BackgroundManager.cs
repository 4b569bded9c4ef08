/*
 * Builds a random background under backgroundParent. It first removes any existing children. It
 * then clones the lightFilter template once as a large backdrop, and numStripes more times as
 * stripes that are randomly rotated, scaled and offset. Every piece is tinted with the same random
 * translucent color, so the stripes overlap into a single color theme.
 */
using UnityEngine;

public class BackgroundManager : MonoBehaviour {

    public GameObject backgroundParent; // parent of all background pieces
    public GameObject lightFilter;   // light filter template for the gorgeous background

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called every frame
	void Update () {
		
	}

    public void generateBackground(int numStripes) {
        // clear old background
        for (int k = 0; k < backgroundParent.transform.childCount; k++) {
            // Destroy is deferred until the end of the frame, so childCount stays the same during
            // this loop and each index still names a separate child.
            Destroy(backgroundParent.transform.GetChild(k).gameObject);
        }

        // Hue can be anywhere from 0 to 1, while saturation and value are fixed at 1 and alpha at
        // 0.1.
        Color stripeColor = UnityEngine.Random.ColorHSV(0f,1f,1f,1f,1f,1f,0.1f,0.1f);   // gets a random translucent color
        GameObject bg = Object.Instantiate<GameObject>(this.lightFilter);
        bg.SetActive(true);
        bg.transform.localScale = new Vector3(200, 100, 1);
        bg.transform.Translate(new Vector3(0, 25, 0));
        bg.GetComponent<Renderer>().material.color = stripeColor;
        bg.transform.parent = this.backgroundParent.transform;
        for (int k = 0; k < numStripes; k++) {
            //stripe base
            GameObject stripe = Object.Instantiate<GameObject>(this.lightFilter);
            stripe.SetActive(true);
            stripe.transform.Rotate(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));
            stripe.transform.localScale = new Vector3(UnityEngine.Random.Range(10f,30f), UnityEngine.Random.Range(30f,60f), 1);
            stripe.transform.Translate(new Vector3(UnityEngine.Random.Range(-30f, 30f), UnityEngine.Random.Range(-10f, 10f)));
            stripe.GetComponent<Renderer>().material.color = stripeColor;
            stripe.transform.parent = this.backgroundParent.transform;
        }
    }
}
